/*
 * Contract for a hosted application: a Guid identity, an assignable UI, edition lookup by feature
 * codes, and start, stop, show and hide.
 */
using System;

namespace DORNEVAN.Common
{
    public interface IApplication
    {
        Guid AppId { get; }
        IUserInterface UI { set; get; }
        Edition[] GetEditions(int[] featureCodes);
        void Start(IApplicationInterface aI);
        void Stop();
        void Show();
        void Hide();
    }
}
