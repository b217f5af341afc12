/*
 * Parses the text in a single pass over its characters, tracking whether it is inside quotes and
 * whether the current field has begun. Finished lines collect in the static list. ReadCSV empties
 * that list at its start and end, and ResetStaticVariables empties it too.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Reads comma separated text into a grid indexed [field, line]. Fields may be quoted; a quote
/// inside a quoted field is written twice. Lines shorter than the longest are padded with "".
/// </summary>
public static class CSVReader
{
    private static readonly List<List<string>> lines = new List<List<string>>();

    public static void ResetStaticVariables()
    {
        lines.Clear();
    }

    public static string[,] ReadCSV(string text)
    {
        lines.Clear();
        if (string.IsNullOrEmpty(text))
        {
            // Null or empty input gives a 0 by 0 grid.
            return new string[0, 0];
        }

        List<string> line = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        bool fieldStarted = false;

        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '"')
                {
                    // Inside quotes, a doubled quote becomes one literal quote and the second is
                    // skipped. A lone quote ends quoting, and any later characters join the same
                    // field, so "a""b" gives a"b.
                    if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else
                {
                    field.Append(c);
                }
                continue;
            }

            // A quote opens quoting only at the start of a field; anywhere else it is kept as an
            // ordinary character, so ab"c stays ab"c.
            if (c == '"' && field.Length == 0)
            {
                quoted = true;
                fieldStarted = true;
            }
            else if (c == ',')
            {
                line.Add(field.ToString());
                field.Length = 0;
                // Marking the next field as started makes a trailing comma yield a final empty
                // field: a, gives ["a", ""].
                fieldStarted = true;
            }
            else if (c == '\r' || c == '\n')
            {
                // A CRLF pair counts as a single line break.
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                {
                    i++;
                }
                EndLine(line, field, fieldStarted);
                line = new List<string>();
                fieldStarted = false;
            }
            else
            {
                field.Append(c);
                fieldStarted = true;
            }
        }
        // Flushes the last line, which has no closing newline.
        EndLine(line, field, fieldStarted);

        int width = 0;
        for (int i = 0; i < lines.Count; i++)
        {
            if (lines[i].Count > width)
            {
                width = lines[i].Count;
            }
        }

        // The grid is indexed [column, row]. Lines of 2 and 3 fields give a 3 by 2 grid, with
        // grid[2,0] set to empty.
        string[,] grid = new string[width, lines.Count];
        for (int y = 0; y < lines.Count; y++)
        {
            for (int x = 0; x < width; x++)
            {
                grid[x, y] = x < lines[y].Count ? lines[y][x] : string.Empty;
            }
        }
        lines.Clear();
        return grid;
    }

    private static void EndLine(List<string> line, StringBuilder field, bool fieldStarted)
    {
        // Blank lines are dropped because nothing was started, buffered or added, so a\n\nb yields
        // two lines. A quoted empty field still counts, because the quote marks the field started.
        if (fieldStarted || field.Length > 0 || line.Count > 0)
        {
            line.Add(field.ToString());
            lines.Add(line);
        }
        field.Length = 0;
    }
}
