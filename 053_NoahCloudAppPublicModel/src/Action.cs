/*
 * Describes, as plain properties, the actions the API returns and the bodies sent to create or
 * update them, along with unbound actions, previews and fast view settings. The request types
 * carry only fields a client sets. Guid, ETag and LastModifiedDate appear only on returned types.
 * Each PagedCollectionOf type fixes the element type of the generic PagedCollection, giving a
 * concrete class for a page of that item.
 */
using System;
using System.Collections.Generic;
using Noah.Cloud.Common.Public.Model;

namespace Noah.Cloud.App.Public.Model
{
    /// <summary>
    /// A measurement or fitting stored in a session. SessionId and SessionLegacyId both hold the
    /// legacy id of the session.
    /// </summary>
    public class Action
    {
        public Guid Guid { get; set; }
        public int LegacyId { get; set; }
        public Guid SessionGuid { get; set; }
        public int SessionId { get; set; }
        public int SessionLegacyId { get; set; }
        public int PatientLegacyId { get; set; }
        public int ModuleId { get; set; }
        public int DataTypeCode { get; set; }
        public int DataFmtStd { get; set; }
        public string Description { get; set; }
        public DateTime ActionDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public byte[] PublicData { get; set; }
        public byte[] PrivateData { get; set; }
        /// <summary>
        /// Starts as an empty list, so a newly built action has no null References unless one is
        /// assigned.
        /// </summary>
        public ICollection<int> References { get; set; } = new List<int>();
        public string ETag { get; set; }
    }

    public class CreateActionLegacyRequest
    {
        /// <summary>
        /// Nullable, so a create request can leave the legacy id unset.
        /// </summary>
        public int? LegacyId { get; set; }
        /// <summary>
        /// Binds the new action to a session by its legacy id; the session Guid is not part of the
        /// request.
        /// </summary>
        public int SessionLegacyId { get; set; }
        public int ModuleId { get; set; }
        public int DataTypeCode { get; set; }
        public int DataFmtStd { get; set; }
        public string Description { get; set; }
        public DateTime ActionDate { get; set; }
        public byte[] PublicData { get; set; }
        public byte[] PrivateData { get; set; }
        /// <summary>
        /// Has no initializer, unlike Action.References, so it stays null unless the caller fills
        /// it.
        /// </summary>
        public ICollection<int> References { get; set; }
    }

    /// <summary>
    /// Holds no id, session or ActionDate, so an update carries only the fields listed here.
    /// </summary>
    public class UpdateActionLegacyRequest
    {
        public int ModuleId { get; set; }
        public int DataTypeCode { get; set; }
        public int DataFmtStd { get; set; }
        public string Description { get; set; }
        public byte[] PublicData { get; set; }
        public byte[] PrivateData { get; set; }
        public ICollection<int> References { get; set; }
    }

    /// <summary>
    /// Adds no members; it only names the PagedCollection of Action as its own class.
    /// </summary>
    public class PagedCollectionOfAction : PagedCollection<Action>
    {
    }

    /// <summary>
    /// Public action data in the format the API stores.
    /// </summary>
    public class ActionData
    {
        public int DataFmtStd { get; set; }
        /// <summary>
        /// Holds the public data bytes together with the format number they are in.
        /// </summary>
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// The fast view of an action: a document (pdf, rtf, jpg) that shows the action at a glance.
    /// </summary>
    public class ActionPreview
    {
        public Guid ActionGuid { get; set; }
        public int LegacyId { get; set; }
        public int Format { get; set; }
        public int Version { get; set; }
        public byte[] Data { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }

    public class CreatePreviewRequest
    {
        public int Format { get; set; }
        public int Version { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// Adds nothing to CreatePreviewRequest, so an update sends the same Format, Version and Data
    /// fields as a create.
    /// </summary>
    public class UpdatePreviewLegacyRequest : CreatePreviewRequest
    {
    }

    /// <summary>
    /// Lists a preview by id, format and change date without its Data bytes.
    /// </summary>
    public class ActionPreviewInfo
    {
        public int LegacyId { get; set; }
        public int Format { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }

    public class PagedCollectionOfActionPreviewInfo : PagedCollection<ActionPreviewInfo>
    {
    }

    public class FastViewConfiguration
    {
        public int FastViewTypeId { get; set; }
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// An action that belongs to no session yet.
    /// </summary>
    public class UnBoundAction
    {
        public Guid Guid { get; set; }
        public int LegacyId { get; set; }
        public int ModuleId { get; set; }
        public int DataTypeCode { get; set; }
        public int DataFmtStd { get; set; }
        public string Description { get; set; }
        public DateTime ActionDate { get; set; }
        public byte[] PublicData { get; set; }
        public byte[] PrivateData { get; set; }
        /// <summary>
        /// Starts as an empty list, as on Action.
        /// </summary>
        public ICollection<int> References { get; set; } = new List<int>();
    }

    public class CreateUnBoundActionLegacyRequest
    {
        /// <summary>
        /// Nullable, as in the bound create request.
        /// </summary>
        public int? LegacyId { get; set; }
        public int ModuleId { get; set; }
        public int DataTypeCode { get; set; }
        public int DataFmtStd { get; set; }
        public string Description { get; set; }
        public DateTime ActionDate { get; set; }
        public byte[] PublicData { get; set; }
        public byte[] PrivateData { get; set; }
        public ICollection<int> References { get; set; }
    }

    /// <summary>
    /// Carries only the description, the two data blocks and the references.
    /// </summary>
    public class UpdateUnBoundActionLegacyRequest
    {
        public string Description { get; set; }
        public byte[] PublicData { get; set; }
        public byte[] PrivateData { get; set; }
        public ICollection<int> References { get; set; }
    }

    public class PagedCollectionOfUnBoundAction : PagedCollection<UnBoundAction>
    {
    }
}
