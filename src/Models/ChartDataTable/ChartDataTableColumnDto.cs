namespace WeldeVik.Models.ChartDataTable
{
    /// <summary>
    ///     Represents a column on chart data table,
    ///     has label and format, while there is the native dataTable.Columns item which contains the addtitional datatype info.
    /// </summary>
    public class ChartDataTableColumnDto
    {
        /// <summary>
        /// One of the export format names listed on ChartDataTableDto.Columns, not a CLR type name.
        /// </summary>
        public string Format { get; set; }

        public string Label { get; set; }
    }
}
