/*
 * Root of the service entities: a [Key] string Id that starts as a fresh 32-hex-digit N-form Guid,
 * plus UpdatedAt, Version and Deleted for Datasync offline sync.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using CommunityToolkit.Datasync.Client.Serialization;
using CommunityToolkit.Datasync.Client;
using System.Text.Json;
using Microsoft.EntityFrameworkCore;

namespace de.brasavik.qualanor.aldaria.mobile.Models
{
    public abstract class OfflineClientEntity
    {
        [Key]
        public string Id { get; set; } = Guid.NewGuid().ToString("N");

        public DateTimeOffset? UpdatedAt { get; set; }
        public string? Version { get; set; }
        public bool Deleted { get; set; }
    }
}
