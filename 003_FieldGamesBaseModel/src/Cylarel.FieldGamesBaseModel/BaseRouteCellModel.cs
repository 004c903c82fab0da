namespace Cylarel.FieldGamesBaseModel
{
  /// <summary>
  /// Базовый класс для клетки трассы
  /// </summary>
  public abstract class BaseRouteCellModel : BaseCellModel
  {
    #region Абстрактные свойства

    /// <summary>
    /// Признак того, что эта ячейка не сожержит никакого посторонного объекта
    /// </summary>
    public abstract bool IsEmpty { get; }

    /// <summary>
    /// Номер в порядке следования
    /// </summary>
    public int TraceIndex { get; set; }

    #endregion
  }
}
