/*
 * Services the host offers an application: details of the current user and division, logout, the
 * list of applications, and feature checks and usage. It also offers page storage addressed by a
 * path, where most calls take the calling application so each one works within its own pages.
 * Template documents are read, uploaded and reverted by integer document id.
 */
using System;

namespace DORNEVAN.Common
{
    public interface IApplicationInterface
    {
        string UserSessionToken { get; }
        int UserCountryId { get; }
        string UserCompanyName { get; }
        int UserDivisionId { get; }
        string UserDivisionName { get; }
        string UserDivisionWorkTelephone { get; }
        string UserDivisionAddress { get; }
        string UserName { get; }
        UserPreferencesPage UserPreferences { get; set; }
        void Logout();
        IApplication[] Applications { get; }
        void DebugMessage(string debug);
        int[] GetFeatures(IApplication application);
        void UseFeature(IApplication application, int featureCode);

        void ActivateApplication(IApplication application);
        void DeactivateApplication(IApplication application);
        /// <summary>
        /// others is a params array, so callers may pass zero or more further Guids after the path
        /// list.
        /// </summary>
        void Synchronise(IApplication application, bool silentMode, string[] forceOverwritePaths, params Guid[] others);
        void SetCachedDocuments(IApplication application, int[] documentIds);
        string GetCachedDocumentFile(int documentId);
        void PageWrite(IApplication application, string path, Page page, string summary);
        /// <summary>
        /// TPage must be a Page subtype with a public parameterless constructor, so the
        /// implementation can create the requested type itself before filling it.
        /// </summary>
        TPage PageRead<TPage>(IApplication application, string path)
            where TPage : Page, new();
        bool PageExists(IApplication application, string path);
        string[] PageEnumerate(IApplication application, string path);
        void PageDelete(IApplication application, string path);
        TemplateDocumentInfo GetTemplateDocumentInfo(int documentId);
        TemplateDocumentInfo UploadTemplateDocument(int documentId, string localFilename);
        TemplateDocumentInfo RevertTemplateDocument(int documentId);
    }
}
