/*
 * Extends IObjectAnimator and IDisposable with IsOnTopOfObject, a test against a BaseMovingObject.
 */
using Cylarel.FieldGamesBaseModel;
using System;

namespace Cylarel.Digger.Engine
{
    public interface IGoldAnimator : IObjectAnimator, IDisposable
    {
        bool IsOnTopOfObject(BaseMovingObject movingObject);
    }
}
