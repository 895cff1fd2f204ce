/*
 * Splits comma-separated text into rows of cells. Each row goes to a caller-supplied delegate,
 * together with its zero-based row number and the caller's dictionary, and the delegate decides
 * what to keep. LoadFromFile reads the whole file and forwards it to LoadFromString.
 * LoadFromString walks the text one character at a time and tracks whether a quoted section is
 * open: unquoted commas end a cell, and unquoted newlines end both the cell and the row.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;

public class fgCSVReader
{
    /// <summary>
    /// The cell list passed in is reused and cleared right after each call, so a delegate that
    /// keeps cells must copy them, as SheetManager.AddValuesToDict does with ToArray.
    /// </summary>
    public delegate void ReadLineDelegate(int line_index,
                                          List<string> line,
                                          Dictionary<string, string[]> dictionary);

    public static void LoadFromFile(string file_name,
                                    ReadLineDelegate line_reader,
                                    Dictionary<string, string[]> dictionary)
    {
        var text = File.ReadAllText(file_name);
        LoadFromString(text, line_reader, dictionary);
    }

    public static void LoadFromString(string file_contents,
                                      ReadLineDelegate line_reader,
                                      Dictionary<string, string[]> dictionary)
    {
        var N = file_contents.Length;
        var i = 0;
        var cells = new List<string>();

        var line_index = 0;
        var cell = new StringBuilder(string.Empty);

        var quote_open = false;
        while (i < N) {
            var c = file_contents[i++];

            switch (c) {
                // A quote opens quoting wherever it appears and is never copied; while quoting is
                // open, a doubled quote adds one literal quote, so the input "a""b",c yields the
                // cells a"b and c.
                case '"':
                    if (!quote_open) {
                        quote_open = true;
                        break;
                    }

                    if (i == N) {
                        quote_open = false; // end of file
                        goto case '\n';
                    }
                    
                    if (file_contents[i] == '"') {
                        // encountered "" - it's an escaped "
                        cell.Append("\"");
                        ++i;
                        break;
                    }

                    // encountered " and it's a delimiter quote
                    quote_open = false;
                    break;
                // Carriage returns are dropped everywhere, even inside quotes, so CRLF text parses
                // the same as LF text.
                case '\r': // remove \r
                    break;
                case ',':
                case '\n':
                    if (quote_open) {
                        cell.Append(c); // append delimiter
                        break;
                    }

                    cells.Add(cell.ToString()); // save the cell
                    cell.Length = 0;

                    if (c == '\n' || i == N) {
                        // flush the line
                        line_reader(line_index++, cells, dictionary);
                        cells.Clear();
                    }

                    break;
                default:
                    cell.Append(c);
                    break;
            }
        }
        
        // The text after the last newline becomes the final row; text ending in a newline
        // therefore yields one more row holding a single empty cell, which AddValuesToDict skips
        // because its key is empty.
        cells.Add(cell.ToString()); // save the last cell
        cell.Length = 0;
        line_reader(line_index++, cells, dictionary);
        cells.Clear();
    }
}
