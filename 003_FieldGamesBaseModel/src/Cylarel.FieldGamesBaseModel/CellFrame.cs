using System;

namespace Cylarel.FieldGamesBaseModel
{
  /// <summary>
  /// Класс CellFrame представляет рамку ячейки игрового поля
  /// </summary>
  public class CellFrame : BaseMovingObject
  {
    #region Конструкторы

    /// <summary>
    /// Adds no state. It passes every argument to the base.
    /// </summary>
    public CellFrame(string name, BaseAnimatedFieldModel field, TimeSpan movementDuration, IObjectAnimator animator) 
      : base(name, field, movementDuration, animator)
    {
    }

    #endregion Конструкторы
  }
}
