/*
 * Audit fields: nullable creation and modification times, each paired with the user behind it.
 */
using System;

namespace de.brasavik.common.mobile.service
{
    public interface IEntityBase
    {
        DateTimeOffset? DateCreated { get; set; }
        String UserCreated { get; set; }

        DateTimeOffset? DateModified { get; set; }
        String UserModified { get; set; }
    }
}
