// Stand-in for Microsoft.Office.Interop.Excel (no Excel and no COM here): only the members that
// Form1 calls. Cells keep what is written to them, charts are taken but not drawn, and SaveAs
// writes every sheet's cells to the named file as text: the sheet's name on one line, then one
// tab-separated line a row.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlChartType { xlXYScatterLinesNoMarkers, xlYStick }

    public enum XlFileFormat { xlWorkbookNormal }

    public enum XlSaveAsAccessMode { xlExclusive }

    public class Application
    {
        // Excel keeps this option between sessions; here it is kept for the process.
        static int sheetsInNewWorkbook = 3;

        public readonly Workbooks Workbooks;

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public int SheetsInNewWorkbook
        {
            get { return sheetsInNewWorkbook; }
            set { sheetsInNewWorkbook = value; }
        }

        /// <summary>
        /// Does nothing in this stub, unlike Excel, where Quit closes the application.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        readonly Application application;

        internal Workbooks(Application application)
        {
            this.application = application;
        }

        public Workbook Add(object template)
        {
            return new Workbook(application.SheetsInNewWorkbook);
        }
    }

    /// <summary>A workbook's sheets, by their 1-based index.</summary>
    public class Sheets
    {
        internal readonly List<Worksheet> List = new List<Worksheet>();

        public object this[object index]
        {
            // Only a 1-based number is accepted here; Excel also accepts a sheet name, which this
            // stub cannot convert to an int.
            get { return List[System.Convert.ToInt32(index) - 1]; }
        }

        public int Count
        {
            get { return List.Count; }
        }

        /// <summary>Adds a sheet after the given one; without one, in front.</summary>
        public object Add(object before, object after, object count, object type)
        {
            Worksheet sheet = new Worksheet("Sheet" + (List.Count + 1));
            List.Insert(after is Worksheet ? List.IndexOf((Worksheet)after) + 1 : 0, sheet);
            return sheet;
        }
    }

    public class Workbook
    {
        public readonly Sheets Sheets = new Sheets();

        internal Workbook(int sheetCount)
        {
            for (int i = 1; i <= sheetCount; i++)
                Sheets.List.Add(new Worksheet("Sheet" + i));
        }

        public void SaveAs(object filename, object fileFormat, object password, object writeResPassword,
            object readOnlyRecommended, object createBackup, XlSaveAsAccessMode accessMode,
            object conflictResolution, object addToMru, object textCodepage, object textVisualLayout,
            object local)
        {
            using (StreamWriter writer = new StreamWriter((string)filename))
            {
                foreach (Worksheet sheet in Sheets.List)
                    sheet.Write(writer);
            }
        }

        public void Close(object saveChanges, object filename, object routeWorkbook)
        {
        }
    }

    public class Worksheet
    {
        readonly string name;
        readonly Dictionary<int, Dictionary<int, object>> rows = new Dictionary<int, Dictionary<int, object>>();
        readonly ChartObjects charts = new ChartObjects();

        public Worksheet(string name)
        {
            this.name = name;
            Cells = new Range(this);
        }

        public Range Cells { get; private set; }

        public Range get_Range(object cell1, object cell2)
        {
            // Both corners are ignored and the whole sheet is returned, unlike Excel, where
            // get_Range gives only the cells between cell1 and cell2.
            return new Range(this);
        }

        public object ChartObjects(object index)
        {
            return charts;
        }

        // As in Excel, a null value clears the cell.
        internal void SetCell(int row, int column, object value)
        {
            if (!rows.ContainsKey(row))
                rows[row] = new Dictionary<int, object>();
            if (value == null)
                rows[row].Remove(column);
            else
                rows[row][column] = value;
        }

        internal void Write(TextWriter writer)
        {
            writer.WriteLine(name);
            int lastRow = rows.Where(r => r.Value.Count > 0).Select(r => r.Key).DefaultIfEmpty(0).Max();
            for (int r = 1; r <= lastRow; r++)
            {
                Dictionary<int, object> cells;
                if (!rows.TryGetValue(r, out cells))
                    cells = new Dictionary<int, object>();
                int lastColumn = cells.Keys.DefaultIfEmpty(0).Max();
                writer.WriteLine(string.Join("\t", Enumerable.Range(1, lastColumn)
                    .Select(c => cells.ContainsKey(c) ? System.Convert.ToString(cells[c]) : "")));
            }
        }
    }

    public class Range
    {
        readonly Worksheet sheet;

        internal Range(Worksheet sheet)
        {
            this.sheet = sheet;
        }

        public object this[object row, object column]
        {
            set { sheet.SetCell(System.Convert.ToInt32(row), System.Convert.ToInt32(column), value); }
        }
    }

    public class ChartObjects
    {
        public ChartObject Add(double left, double top, double width, double height)
        {
            return new ChartObject();
        }
    }

    public class ChartObject
    {
        public readonly Chart Chart = new Chart();
    }

    public class Chart
    {
        public XlChartType ChartType { get; set; }

        public void SetSourceData(Range source, object plotBy)
        {
        }
    }
}
