using Microsoft.Azure.Mobile.Server.Tables;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace de.brasavik.common.mobile.service.data
{
    /// <summary>
    /// System properties of every mobile table row. The database fills Version, CreatedAt and
    /// UpdatedAt; Deleted marks a row as deleted without removing it.
    /// </summary>
    public class SysPropsBase : ITableData
    {
        #region Properties

        public string Id { get; set; }

        [Timestamp]
        public byte[] Version { get; set; }

        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTimeOffset? CreatedAt { get; set; }

        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public DateTimeOffset? UpdatedAt { get; set; }

        public bool Deleted { get; set; }

        #endregion Properties
    }
}
