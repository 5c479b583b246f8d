/*
 * Abstraction over the host platform: alerts and login prompts, debug output, application
 * discovery, a path-based byte file store, and calls to a remote core service. Core calls other
 * than login and blob transfer take a session token string. Synchronisation is split into two
 * calls. Phase1 returns server page summaries for a set of application ids. Phase2 sends pages to
 * copy to the server, ids to delete there, and ids to copy locally. Page reads and writes its file
 * bytes through FileRead and FileWrite.
 */
using System;

namespace DORNEVAN.Common
{
    public interface IPlatform
    {
        void UIShowAlert(string message);
        void UIHideAlert();
        void UIShowLogin();
        void UIHideLogin();
        void PlatformDebug(string debug);
        bool PlatformCapabilityMultipleWindows { get; }
        IApplication[] PlatformGetApplications();
        /// <summary>
        /// The returned interface is the one to hand back to
        /// PlatformDestroySynchronisationUserInterface.
        /// </summary>
        ISynchronisationUserInterface PlatformDisplaySynchronisationUserInterface();
        void PlatformDestroySynchronisationUserInterface(ISynchronisationUserInterface syncUI);
        void PlatformShutdown();

        void FileWrite(string path, byte[] bytes);
        byte[] FileRead(string path);
        bool FileExists(string path);
        string[] FileEnumerate(string path);
        void FileDelete(string path);
        string FilePath(string path);

        /// <summary>
        /// badVersion is an out parameter, so every implementation must assign it whatever it
        /// returns.
        /// </summary>
        bool CoreOnline(out bool badVersion);
        CoreLoginResult CoreLogin(string emailAddress, string password);
        bool CoreValidateSession(string token);
        bool CoreRecordFeatureUsage(string token, Guid[] appIds, int[] featureCodes, DateTime[] dateTimes);
        ServerPageSummary[] CoreSynchronisePhase1(string token, Guid[] appIds);            
        ServerSync CoreSynchronisePhase2(string token, ServerPage[] copyToServer, int[] deleteFromServer, int[] copyToLocal);
        CachedDocumentSummary[] CoreGetDocumentSummaries(string token, int[] documentIds);
        byte[] CoreGetBlobDocument(string blobUrl);
        bool CorePutBlobDocument(string blobUrl, string localFilename);
        TemplateDocumentInfo CoreQueryTemplateDocument(string token, int documentId);
        TemplateDocumentUpload CoreBeginUploadTemplateDocument(string token, int documentId, string localFilename);
        string CoreEndUploadTemplateDocument(string token, int documentId, string temporaryUrl);
        TemplateDocumentInfo CoreRevertTemplateDocument(string token, int documentId);
    }

    /// <summary>
    /// Overlay and prompts used during synchronisation; ResolveConflict returns one of
    /// Page.ResolutionAction for a conflict of a given Page.ConflictType, given the page icon and
    /// both summaries.
    /// </summary>
    public interface ISynchronisationUserInterface
    {
        void ShowOverlay(IUserInterface uI);
        void HideOverlay(IUserInterface uI);
        Page.ResolutionAction ResolveConflict(Page.ConflictType type,
            IImage pageIcon, string localSummary, string serverSummary);
        void DisplayError(string message, int duration);
    }
}
