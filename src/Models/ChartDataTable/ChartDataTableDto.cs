using System.Collections.Generic;
using System.Data;

namespace WeldeVik.Models.ChartDataTable
{
    public class ChartDataTableDto
    {
        /// <summary>
        /// Lists and names start empty rather than null, so a body that omits them still yields
        /// usable values; ChartTitle stays null.
        /// </summary>
        public ChartDataTableDto()
        {
            Columns = new List<ChartDataTableColumnDto>();
            Rows = new List<List<object>>();
            FileName = "";
            TabName = "";
        }

        /// <summary>
        /// The format options relate to the Excel export, be aware C.. is not equal <see cref="DataColumn.DataType"/>. 
        /// e.g. "Integer", "Currency", "Percentage", "Decimal".
        /// </summary>
        public List<ChartDataTableColumnDto> Columns { get; set; }

        /// <summary>
        /// Each inner list is one row of loosely typed cell values.
        /// </summary>
        public List<List<object>> Rows { get; set; }

        public string FileName { get; set; }

        public string TabName { get; set; }

        public string ChartTitle { get; set; }
    }
}
