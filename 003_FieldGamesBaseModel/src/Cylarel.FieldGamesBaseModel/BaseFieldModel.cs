/*
 * Game model whose playing area is a grid of cells held in a CellArray, with each cell made by the
 * subclass's CreateCell. It saves the whole game as an XML string (cells row by row, then the
 * score bar, then subclass state), and FromStoreString reads them back in the same order between
 * the loading and loaded hooks. Reads through Cells and the indexer first make sure the cell array
 * is initialized.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Cylarel.FieldGamesBaseModel
{
    /// <summary>
    /// The game model with a field of selectable cells.
    /// </summary>
    public abstract class BaseFieldModel : BaseAnimatedGameModel
    {
        #region Private Fields

        private readonly CellArray cellArray = new CellArray();
        /// <summary>
        /// Set only at the end of Initialize and cleared by DropGameField.
        /// </summary>
        private bool initialized;

        #endregion Private Fields

        #region Public Events

        public event EventHandler InitializationCompleted;

        #endregion Public Events

        #region Public Properties

        public ReadOnlyCollection<BaseCellModel> Cells
        {
            get
            {
                ValidateGameField();
                return cellArray.Cells;
            }
        }

        public int Height
        {
            get { return cellArray.Height; }
            set
            {
                cellArray.Height = value;
                OnPropertyChanged("Height");
            }
        }

        public int Width
        {
            get { return cellArray.Width; }
            set
            {
                cellArray.Width = value;
                OnPropertyChanged("Width");
            }
        }

        internal CellArray CellArray
        {
            get { return cellArray; }
        }

        #endregion Public Properties

        #region Protected Constructors

        protected BaseFieldModel()
        {
            // The factory is attached before anything can initialize the array.
            cellArray.CreateCell = CreateCell;
        }

        #endregion Protected Constructors

        #region Public Indexers

        public BaseCellModel this[Coordinates coordinates]
        {
            get
            {
                ValidateGameField();
                return cellArray[coordinates];
            }
        }

        #endregion Public Indexers

        #region Public Methods

        public override void Dispose()
        {
            base.Dispose();
            cellArray.Dispose();
        }

        public override void FromStoreString(string storeString)
        {
            OnGameFieldLoading();

            var rootElement = StringToXmlDocument(storeString);

            // Dimensions are restored first because the range check below uses Height and Width.
            RestoreGameFieldDimensions(rootElement);

            var cellElements = rootElement.Elements("Cell");

            foreach (var cellElement in cellElements)
            {
                // A missing Row or Column counts as 0; text that is not a number makes int.Parse
                // throw.
                var row = int.Parse(cellElement.Attribute("Row")?.Value ?? "0");
                var column = int.Parse(cellElement.Attribute("Column")?.Value ?? "0");

                var coordinates = new Coordinates(row, column);

                // Cells outside the restored grid are skipped, e.g. Row 8 when Height is 8.
                if (row < 0 || row >= Height || column < 0 || column >= Width)
                {
                    continue;
                }

                cellArray[coordinates].FromElement(cellElement);

                OnCellLoaded(cellArray[coordinates]);
            }
            UpdateChampionBar();

            PretenderBar.FromElement(rootElement.Element("ResultBar"));
            // Both bars get the larger of the two values as their maximum, e.g. champion 120 and
            // pretender 80 give both a maximum of 120.
            PretenderBar.Max = Math.Max(ChampionBar.Value, PretenderBar.Value);
            ChampionBar.Max = Math.Max(ChampionBar.Value, PretenderBar.Value);
            UpdateResultBarsState();

            RestoreGameFieldState(rootElement);

            OnGameFieldLoaded();
        }

        public virtual void Initialize()
        {
            cellArray.Initialize();

            // Each cell gets its back-reference to this field before listeners are told that
            // initialization has completed.
            foreach (var cell in Cells)
            {
                cell.Field = this;
            }

            InitializationCompleted?.Invoke(this, EventArgs.Empty);

            initialized = true;
        }

        public virtual bool IsCoordinatesValid(Coordinates coordinates)
        {
            // With Width 10 and Height 8, (row 7, column 9) is valid and (row 8, column 0) is not.
            return coordinates.Column >= 0 && coordinates.Column < Width && coordinates.Row >= 0 && coordinates.Row < Height;
        }

        public override string ToStoreString()
        {
            OnGameFieldSaving();

            var rootElement = new XElement("GameField");

            // Row-major order: every cell of row 0, then every cell of row 1, and so on.
            for (var rowIndex = 0; rowIndex < Height; rowIndex++)
            {
                for (var columnIndex = 0; columnIndex < Width; columnIndex++)
                {
                    var coordinates = new Coordinates(rowIndex, columnIndex);

                    OnCellSaving(cellArray[coordinates]);

                    rootElement.Add(cellArray[coordinates].ToElement());
                }
            }

            rootElement.Add(PretenderBar.ToElement());

            SaveGameFieldState(rootElement);

            return XmlDocumentToString(rootElement);
        }

        #endregion Public Methods

        #region Protected Methods

        protected static XElement StringToXmlDocument(string storeString)
        {
            // The string is turned into UTF-8 bytes so the XML loader reads it as UTF-8; only the
            // root element is returned.
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(storeString));
            return XDocument.Load(stream).Root;
        }

        protected static string XmlDocumentToString(XElement rootElement)
        {
            var doc = new XDocument(new XDeclaration("1.0", "utf-8", null), rootElement);

            var memoryStream = new MemoryStream();

            var settings = new XmlWriterSettings
            {
                Encoding = Encoding.UTF8,
                ConformanceLevel = ConformanceLevel.Document,
            };

            string resultString;

            using (XmlWriter xmlWriter = XmlWriter.Create(memoryStream, settings))
            {
                doc.Save(xmlWriter);
                // Flush before rewinding, or buffered output would be missing from the read.
                // StreamReader detects the UTF-8 byte-order mark the writer emits, so the mark
                // does not end up in the string.
                xmlWriter.Flush();
                var streamReader = new StreamReader(memoryStream);
                memoryStream.Seek(0, SeekOrigin.Begin);
                resultString = streamReader.ReadToEnd();
            }

            return resultString;
        }

        #endregion Protected Methods

        #region Protected Virtual Methods

        protected virtual void DropGameField()
        {
            cellArray.Drop();
            initialized = false;
            // Initializes the array again at once, leaving the initialized flag false.
            ValidateGameField();
        }

        #endregion Protected Virtual Methods

        #region Protected Abstract Methods

        protected abstract BaseCellModel CreateCell();

        protected abstract void OnCellLoaded(BaseCellModel cellModel);

        protected abstract void OnCellSaving(BaseCellModel cellModel);

        protected abstract void OnGameFieldLoaded();

        protected abstract void OnGameFieldLoading();

        protected abstract void OnGameFieldSaving();

        /// <summary>
        /// Load size of cells managment with.
        /// </summary>
        protected abstract void RestoreGameFieldDimensions(XElement gameFieldElt);

        protected abstract void RestoreGameFieldState(XElement gameFieldElt);

        protected abstract void SaveGameFieldState(XElement gameFieldElt);

        #endregion Protected Abstract Methods

        #region Private Methods

        private void ValidateGameField()
        {
            // Until Initialize has completed, every read through Cells or the indexer calls
            // cellArray.Initialize first.
            if (!initialized)
            {
                cellArray.Initialize();
            }
        }

        #endregion Private Methods
    }
}
