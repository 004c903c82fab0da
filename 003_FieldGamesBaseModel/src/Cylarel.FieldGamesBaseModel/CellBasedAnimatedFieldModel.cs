using System;

namespace Cylarel.FieldGamesBaseModel
{
  public abstract class CellBasedAnimatedFieldModel : BaseAnimatedFieldModel
  {
    #region Methods

    /// <summary>
    /// Получение имени объекта
    /// </summary>
    public string GetObjectName(Type objectType, Coordinates coordinates)
    {
      // Row 2, column 3 of a CellFrame gives "CellFrame[2,3]". The name is unique per type and
      // cell.
      return string.Format("{0}[{1},{2}]", objectType.Name, coordinates.Row, coordinates.Column);
    }

    /// <summary>
    /// Инициализация игрового поля
    /// </summary>
    public override void Initialize()
    {
      base.Initialize();
      // Runs after base initialization, which happens first.
      CreateFieldCellFrames();
    }

    /// <summary>
    /// Создание каркаса для поля
    /// </summary>
    protected void CreateFieldCellFrames()
    {
      // Если ранее каркас был созданн, то убираем его перед созданием нового.
      ClearLayerObjects();

      // Row-major layout: a cell's index is row * Width + column. With Width 5, row 2, column 3 is
      // at 13.
      var cellFrames = new CellFrame[Width * Height];

      for (int i = 0; i < Height; ++i)
      {
        for (int j = 0; j < Width; ++j)
        {
          var cellFrameCoordinates = new Coordinates(i, j);
          cellFrames[i * Width + j] = new CellFrame(GetObjectName(typeof(CellFrame), cellFrameCoordinates), this,
            TimeSpan.MaxValue, null)
          {
            Cell = cellFrameCoordinates,
            ZIndex = 1
          };
        }
      }

      AddStaticObjects(cellFrames);
    }

    #endregion
  }
}
