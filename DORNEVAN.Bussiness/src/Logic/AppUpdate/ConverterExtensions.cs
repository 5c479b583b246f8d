/*
 * Maps repository branding and origin enum values to fixed lowercase names, and joins a branding
 * and origin pair into one hyphenated name. An enum value that is not listed throws
 * InvalidOperationException rather than producing a name.
 */
using DORNEVAN.Bussiness.Domain.AppUpdate;

namespace DORNEVAN.Bussiness.Logic.AppUpdate
{
  internal static class ConverterExtensions
  {
    public static string AsString(this RepositoryBranding self) =>
      self switch
      {
        RepositoryBranding.Generic => "soldato",
        RepositoryBranding.Export => "soldato-export",
        RepositoryBranding.AutoWatch => "ghostprogrammer",
        _ => throw new InvalidOperationException(),
      };

    public static string AsString(this RepositoryOrigin self) =>
      self switch
      {
        RepositoryOrigin.Stable => "releases",
        RepositoryOrigin.Preview => "snapshots",
        _ => throw new InvalidOperationException(),
      };

    /// <summary>
    /// Reuses both single-value mappings, so an unlisted value in either half throws; for example
    /// (Export, Preview) gives "soldato-export-snapshots".
    /// </summary>
    public static string AsString(this (RepositoryBranding Branding, RepositoryOrigin Origin) self)
    {
      var br = self.Branding.AsString();
      var origin = self.Origin.AsString();

      return $"{br}-{origin}";
    }
  }
}
