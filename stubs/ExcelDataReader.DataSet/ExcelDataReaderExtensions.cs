// Stand-in for the ExcelDataReader.DataSet package (not served by any registry here): the AsDataSet
// extension and its two configuration classes, with only the members the program calls. Every sheet
// of the reader becomes one DataTable; with UseHeaderRow the first row gives the column names.
using System;
using System.Data;

namespace ExcelDataReader
{
    /// <summary>
    /// Settings for AsDataSet. ConfigureDataTable is asked once per sheet.
    /// </summary>
    public class ExcelDataSetConfiguration
    {
        public Func<IExcelDataReader, ExcelDataTableConfiguration> ConfigureDataTable { get; set; }
    }

    /// <summary>
    /// Settings for one sheet. UseHeaderRow takes the column names from the sheet's first row.
    /// </summary>
    public class ExcelDataTableConfiguration
    {
        public bool UseHeaderRow { get; set; }
    }

    public static class ExcelDataReaderExtensions
    {
        /// <summary>
        /// Reads every sheet from the start into a DataTable named after the sheet. Cells keep the
        /// types the reader gives them; an empty cell is DBNull. Blank or repeated header names get
        /// "Column" and the column's number.
        /// </summary>
        public static DataSet AsDataSet(this IExcelDataReader reader, ExcelDataSetConfiguration configuration = null)
        {
            DataSet dataSet = new DataSet();
            reader.Reset();
            do
            {
                ExcelDataTableConfiguration tableConfiguration = configuration?.ConfigureDataTable?.Invoke(reader) ?? new ExcelDataTableConfiguration();
                DataTable table = new DataTable(reader.Name);
                bool headerPending = tableConfiguration.UseHeaderRow;
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    table.Columns.Add("Column" + i, typeof(object));
                }
                while (reader.Read())
                {
                    if (headerPending)
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            string name = Convert.ToString(reader.GetValue(i))?.Trim();
                            if (!string.IsNullOrEmpty(name) && !table.Columns.Contains(name))
                            {
                                table.Columns[i].ColumnName = name;
                            }
                        }
                        headerPending = false;
                        continue;
                    }
                    DataRow row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[i] = reader.GetValue(i) ?? DBNull.Value;
                    }
                    table.Rows.Add(row);
                }
                dataSet.Tables.Add(table);
            }
            while (reader.NextResult());
            return dataSet;
        }
    }
}
