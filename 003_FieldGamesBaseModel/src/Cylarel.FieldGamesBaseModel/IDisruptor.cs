/*
 * Takes a BaseAnimatedObject and disposes of it through one method.
 */
namespace Cylarel.FieldGamesBaseModel
{
    public interface IDisruptor
    {
        void DisposeObject(BaseAnimatedObject gameObject);
    }
}
