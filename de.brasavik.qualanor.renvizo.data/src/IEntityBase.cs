/*
 * Shared audit fields for entities: nullable creation and modification timestamps, each paired
 * with a user string.
 */
using System;

namespace de.brasavik.qualanor.renvizo.data
{
    public interface IEntityBase
    {
        DateTimeOffset? DateCreated { get; set; }

        string UserCreated { get; set; }

        DateTimeOffset? DateModified { get; set; }

        string UserModified { get; set; }
    }
}
