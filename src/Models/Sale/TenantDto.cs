/*
 * Maps a tenant row to an id, name and size, all kept as strings.
 */
using System.Data;

namespace WeldeVik.Models.Sale
{
    public class TenantDto
    {
        public TenantDto()
        {
            
        }

        public TenantDto(DataRow dataRow) : this()
        {
            // The id is taken from the ScId column.
            Id = dataRow["ScId"].ToString();
            Name = dataRow["NAME"].ToString();
            Size = dataRow["TENANT_SIZE"].ToString();
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Size { get; set; }
    }
}
