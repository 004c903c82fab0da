using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Cylarel.FieldGamesBaseModel
{
  /// <summary>
  /// Массив ячеек
  /// </summary>
  public class CellArray : IDisposable
  {
    #region Fields

    /// <summary>
    /// Laid out as [row, column]. Null until Initialize runs, and null again after Drop.
    /// </summary>
    private BaseCellModel[,] cells;

    #endregion

    #region Properties

    /// <summary>
    /// Set by Initialize and null before it first runs. Drop leaves it holding the disposed cells.
    /// </summary>
    public ReadOnlyCollection<BaseCellModel> Cells { get; private set; }

    /// <summary>
    /// Фабрика ячеек игрового поля
    /// </summary>
    public Func<BaseCellModel> CreateCell { get; set; }

    /// <summary>
    /// Высота игрового поля
    /// </summary>
    public int Height { get; set; }

    /// <summary>
    /// Ширина игрового поля
    /// </summary>
    public int Width { get; set; }

    /// <summary>
    /// Доступ к клеткам игрового поля по их координатам
    /// </summary>
    public BaseCellModel this[Coordinates coordinates]
    {
      get
      {
        // The first indexed read builds the field from Height, Width and CreateCell.
        ValidateGameField();
        return cells[coordinates.Row, coordinates.Column];
      }
    }

    #endregion
    /// <summary>
    /// Освобождение игрового поля
    /// </summary>
    public void Dispose()
    {
      // Before Initialize, Cells is null, so disposing an unbuilt field does nothing.
      foreach (var cell in Cells ?? Enumerable.Empty<BaseCellModel>())
      {
        cell.Dispose();
      }
    }

    /// <summary>
    /// Разрушение поля
    /// </summary>
    public void Drop()
    {
      Dispose();
      // With cells null, the next indexed read builds a new field.
      cells = null;
    }

    /// <summary>
    /// Инициализация игрового поля
    /// </summary>
    public virtual void Initialize()
    {
      cells = new BaseCellModel[Height, Width];
      for (int row = 0; row < Height; ++row)
      {
        for (int column = 0; column < Width; ++column)
        {
          cells[row, column] = CreateCell?.Invoke();
          // CreateCell must be set and must return a cell, or this line throws.
          cells[row, column].Coordinates = new Coordinates(row, column);
        }
      }

      // A two-dimensional array is enumerated row by row, so cell (row, column) sits at index row
      // * Width + column. With Width 3, cell (1, 2) is at index 5.
      var cellsList = (from BaseCellModel cell in cells
                       select cell).ToList();
      Cells = new ReadOnlyCollection<BaseCellModel>(cellsList);
    }

    /// <summary>
    /// Проверка, что ячейки уже созданы. В случае, если этого не сделано, они создаются автоматически
    /// </summary>
    private void ValidateGameField()
    {
      if (cells == null)
      {
        Initialize();
      }
    }
  }
}
