using System;
using System.Collections.Generic;

namespace Cylarel.FieldGamesBaseModel
{
  /// <summary>
  /// Получение информации о контенте уртовней игры
  /// </summary>
  public abstract class BaseMultilevelGameModel : BaseGameModel
  {
    /// <summary>
    /// Levels are kept in the order added. Duplicate ids are not rejected.
    /// </summary>
    protected List<LevelContent> LevelContentList { get; } = new List<LevelContent>();

    /// <summary>
    /// Признак того, что надо обработать сообщение о завершении уровня
    /// </summary>
    protected bool ProcessLevelCompleted { get; set; }

    public event EventHandler LevelCompleted;

    #region Абстрактные свойства

    /// <summary>
    /// Признак того, что уровень завершен
    /// </summary>
    virtual public bool IsLevelCompleted { get; }

    #endregion

    public void AddLevelContent(int levelIdx, string content)
    {
      LevelContentList.Add(new LevelContent { Id = levelIdx, Content = content });
    }

    protected virtual void ClearLevelCounters()
    {
    }

    /// <summary>
    /// Обработка завершения уровня и дачи указаний вохможности перехода на другой уровень
    /// </summary>
    protected virtual bool OnLevelCompleted()
    {
      // The base implementation always returns true.
      return true;
    }

    protected void RaiseLevelCompleted()
    {
      // Does nothing when there are no subscribers.
      LevelCompleted?.Invoke(this, EventArgs.Empty);
    }
  }
}
