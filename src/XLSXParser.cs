/*
 * Reads a worksheet into a list of T by matching the header row to T's public fields by exact
 * name. Data rows start at row 2 and continue until a row whose column A is empty. Columns run
 * from 1 until the first empty header cell, so one blank row or header cell ends reading. Each
 * cell's displayed text is converted by the field's type: int and float with TryParse, string[] by
 * splitting on commas, enums by name and other types through Convert.ChangeType.
 */
using System.Collections.Generic;
using System.Reflection;
using OfficeOpenXml;
using UnityEngine;

public static class XLSXParser
{
    public static List<T> MapToClass<T>(ExcelPackage package, int tabIndex, bool debug = true) where T : new()
    {
        var result = new List<T>();
        ExcelWorksheet sheet = package.Workbook.Worksheets[tabIndex];
        var fields = new List<FieldInfo>(typeof(T).GetFields());

        for (int row = 2; !string.IsNullOrEmpty(sheet.Cells[row, 1].Text); row++)
        {
            T item = new T();

            for (int column = 1; !string.IsNullOrEmpty(sheet.Cells[1, column].Text); column++)
            {
                string header = sheet.Cells[1, column].Text;
                // Header names are compared case-sensitively; a column with no matching field is
                // skipped, and it is logged only when debug is true.
                FieldInfo field = fields.Find(f => f.Name == header);

                if (field == null)
                {
                    if (debug)
                    {
                        Debug.LogError("Can't find field with the name " + header);
                    }

                    continue;
                }

                string cellText = sheet.Cells[row, column].Text;

                if (cellText == null)
                {
                    if (field.FieldType == typeof(string))
                    {
                        field.SetValue(item, string.Empty);
                    }
                    else
                    {
                        Debug.Log(field.Name);
                    }

                    continue;
                }

                if (field.FieldType == typeof(int))
                {
                    // A failed parse, including an empty cell, stores 0 in the field.
                    int.TryParse(cellText, out int intValue);
                    field.SetValue(item, intValue);
                }
                else if (field.FieldType == typeof(float))
                {
                    float.TryParse(cellText, out float floatValue);
                    field.SetValue(item, floatValue);
                }
                else if (field.FieldType == typeof(string[]))
                {
                    // A cell without commas becomes a one-element array as it is; "a, b" becomes
                    // ["a", "b"] with each part trimmed.
                    string[] parts = { cellText };
                    if (cellText.Contains(","))
                    {
                        parts = cellText.Split(',');
                        for (int i = 0; i < parts.Length; i++)
                        {
                            parts[i] = parts[i].Trim();
                        }
                    }

                    field.SetValue(item, parts);
                }
                else if (!string.IsNullOrEmpty(cellText))
                {
                    // Other fields (string, bool, double, long, enums) take the text converted.
                    field.SetValue(item, field.FieldType.IsEnum ? System.Enum.Parse(field.FieldType, cellText) : System.Convert.ChangeType(cellText, field.FieldType));
                }
            }

            result.Add(item);
        }

        return result;
    }
}
