/*
 * Turns an exception and its chain of causes into indented, human-readable text. Format starts an
 * empty builder and calls Write at depth zero. Write appends the type and message, then source,
 * method, help link, data entries and stack frames where present. It then recurses into causes at
 * a deeper indent.
 */
using System.Reflection;
using System.Text;

namespace DORNEVAN.Common;

/// <summary>
/// Prints detailed information of an Exception
/// </summary>
public static class ExceptionPrettyPrinter
{
    /// <summary>
    /// Pretty prints an Exception as a string.
    /// </summary>
    /// <param name="ex">Exception to print</param>
    /// <param name="includeStackTrace">Includes StackTrace</param>
    /// <returns>formatted exception text</returns>
    public static string Format(Exception ex, bool includeStackTrace = true)
    {
        var sb = new StringBuilder();
        Write(sb, ex, 0, includeStackTrace);
        return sb.ToString();
    }

    private static void Write(StringBuilder sb, Exception ex,
        int indent, bool includeStackTrace)
    {
        // Two spaces per level: depth 1 gives 2 spaces and depth 2 gives 4.
        var pad = new string(' ', indent * 2);

        sb.Append(pad).Append("X ").Append(ex.GetType().FullName).AppendLine()
          .Append(pad).Append("  message : ").AppendLine(ex.Message);

        if (!string.IsNullOrEmpty(ex.Source))
        {
            sb.Append(pad).Append("  source  : ").AppendLine(ex.Source);
        }
        if (ex.TargetSite is MethodBase tb)
        {
            // If DeclaringType is null, the null-conditional yields null and Append adds nothing,
            // so the line reads ".Name".
            sb.Append(pad).Append("  method  : ")
              .Append(tb.DeclaringType?.FullName).Append('.').AppendLine(tb.Name);
        }
        if (!string.IsNullOrEmpty(ex.HelpLink))
        {
            sb.Append(pad).Append("  help    : ").AppendLine(ex.HelpLink);
        }
        if (ex.Data.Count > 0)
        {
            sb.Append(pad).AppendLine("  data    :");
            foreach (System.Collections.DictionaryEntry kvp in ex.Data)
            {
                // A null value goes to AppendLine as null and produces just the line break.
                sb.Append(pad).Append("    * ").Append(kvp.Key).Append(" = ")
                  .AppendLine(kvp.Value?.ToString());
            }
        }
        if (includeStackTrace && !string.IsNullOrEmpty(ex.StackTrace))
        {
            sb.Append(pad).AppendLine("  stack   :");
            // Splitting on '\n' and trimming a trailing '\r' prints one frame per line for both LF
            // and CRLF traces.
            foreach (var set in ex.StackTrace.Split('\n'))
            {
                sb.Append(pad).Append("    ").AppendLine(set.TrimEnd('\r'));
            }
        }

        // Each member of InnerExceptions is printed with its index and indented two levels deeper.
        // Because of the else, the aggregate's InnerException is not printed a second time.
        if (ex is AggregateException agg)
        {
            var i = 0;
            foreach (var inner in agg.InnerExceptions)
            {
                sb.Append(pad).Append("  ├─ inner[")
                  .Append(i++).AppendLine("]:");
                Write(sb, inner, indent + 2, includeStackTrace);
            }
        }
        else
        if (ex.InnerException is not null)
        {
            sb.Append(pad).AppendLine("  └─ caused by:");
            // A single cause is nested one level deeper, so a chain of three exceptions indents 0,
            // 2 and 4 spaces.
            Write(sb, ex.InnerException, indent + 1, includeStackTrace);
        }
    }
}
