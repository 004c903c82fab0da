/*
 * Checks whether a game object command can run, then runs it.
 */
namespace Cylarel.FieldGamesBaseModel
{
    public interface ICommandExecutor
    {
        bool CanExecute(GameObjectCommand command);
        void Execute(GameObjectCommand command);
    }
}
