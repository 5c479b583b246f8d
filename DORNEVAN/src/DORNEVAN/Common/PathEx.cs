namespace DORNEVAN.Common;

public static class PathEx
{
    /// <summary>
    /// Creates every missing directory along the path.
    /// </summary>
    /// <returns>The path, for chaining (DORNEVAN.Bussiness calls it as <c>path.EvaluatePath()</c>).</returns>
    public static string EvaluatePath(this string path)
    {
        Directory.CreateDirectory(path);
        return path;
    }
}
