/*
 * A command carrying parameters, id, name and origin. It runs through its Executor only when one
 * is set and CanExecute accepts it.
 */
namespace Cylarel.FieldGamesBaseModel {
    public class GameObjectCommand {

        public object CommandParameters { get; set; }
        public ICommandExecutor Executor { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public object Origin { get; set; }
        public bool RequireAsyncExecution { get; set; }

        public void Execute() {
            if (this.Executor != null && Executor.CanExecute(this)) {
                Executor.Execute(this);
            }
        }
    }
}
