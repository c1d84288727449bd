using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Reads separated-value records one at a time. A field in double quotes may hold the separator,
/// line breaks and doubled quotes ("" reads as ").
/// </summary>
public class CSVParser
{
    public CSVParser(TextReader reader, char separator)
    {
        this.reader = reader;
        this.separator = separator;
    }

    /// <summary>
    /// Clears fields and fills it with the next record. Returns false at the end of the text.
    /// </summary>
    public bool NextLine(List<string> fields)
    {
        fields.Clear();
        if (this.reader.Peek() < 0)
        {
            return false;
        }
        StringBuilder field = new StringBuilder();
        bool inQuotes = false;
        while (true)
        {
            int read = this.reader.Read();
            if (read < 0)
            {
                break;
            }
            char c = (char)read;
            if (inQuotes)
            {
                if (c == '"')
                {
                    if (this.reader.Peek() == '"')
                    {
                        this.reader.Read();
                        field.Append('"');
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else
                {
                    field.Append(c);
                }
            }
            else if (c == '"')
            {
                inQuotes = true;
            }
            else if (c == this.separator)
            {
                fields.Add(field.ToString());
                field.Clear();
            }
            else if (c == '\r' || c == '\n')
            {
                if (c == '\r' && this.reader.Peek() == '\n')
                {
                    this.reader.Read();
                }
                break;
            }
            else
            {
                field.Append(c);
            }
        }
        fields.Add(field.ToString());
        return true;
    }

    private readonly TextReader reader;

    private readonly char separator;
}
