using System;
using System.Globalization;
using System.IO;
using Ixbera.Base;

namespace Ixbera.Main.Data
{
  public static class SplineHelper
  {
    /// <summary>
    /// Creates a spline from a comma-delimited CSV file by column.
    /// </summary>
    /// <param name="filepath">The path to the file containing the CSV data.</param>
    /// <param name="parameterName">The name of the parameter.</param>
    /// <param name="parameterSymbol">The symbol of the parameter.</param>
    /// <param name="parameterUnit">The unit of the parameter.</param>
    /// <param name="valueName">The name of the values being interpolated.</param>
    /// <param name="valueSymbol">The symbol of the values being interpolated.</param>
    /// <param name="valueUnit">The unit of the values being interpolated.</param>
    /// <returns>A spline of series created based on the data in the file.</returns>
    public static ISplineReal[] CreateFromCSV(string filepath, 
                                              string parameterName = "Time", 
                                              string parameterSymbol = "t", 
                                              string parameterUnit = "s", 
                                              string valueName = "Temperature",
                                              string valueSymbol = "T",
                                              string valueUnit = "°C")
    {
      // Prepare
      string[] rows = File.ReadAllLines(filepath);

      // At least a header row and one data row are required.
      if (rows == null || rows.Length < 2)
      {
        throw new ArgumentException("Unable to create splines from invalid CSV data.", nameof(rows));
      }

      IDataProvider provider = Application.Instance.DataProvider;

      // Prepare column names
      string[] columnNames = rows[0].Split(',');
      // The last column holds the parameter; every other column becomes one spline.
      int numberOfSeries = columnNames.Length - 1;
      // Lightness falls from 0.8 across the series by a total of 0.6; with 3 series the steps are
      // 0.2 apart.
      double colorDelta = 0.6 / numberOfSeries;

      // If there are no series to process..
      if (numberOfSeries < 1)
      {
        throw new Exception("The CSV file needs to have at least two columns for a spline to be imported.");
      }

      // Prepare splines
      int timeColumnIndex = columnNames.Length - 1;
      ISplineReal[] newSplines = new ISplineReal[numberOfSeries];
      for (int s = 0; s < numberOfSeries; s++)
      {
        newSplines[s] = provider.CreateSplineReal();
        // Name the spline
        newSplines[s].Name = columnNames[s];
        // Specify the data
        newSplines[s].ParameterName = parameterName;
        newSplines[s].ParameterSymbol = parameterSymbol;
        newSplines[s].ParameterUnit = parameterUnit;
        newSplines[s].ValueName = valueName;
        newSplines[s].ValueSymbol = valueSymbol;
        newSplines[s].ValueUnit = valueUnit;
        // Adjust the colour
        newSplines[s].Tint = Color.FromHSL(0.3, 0.8, 0.8 - (colorDelta * s));
      }

      // Build splines
      for (int r = 1; r < rows.Length; r++)
      {
        string row = rows[r];

        if (string.IsNullOrWhiteSpace(row))
        {
          continue;
        }

        string[] values = row.Split(',');

        int columnCount = values.Length;

        // Rows whose field count differs from the header, or whose parameter does not parse, are
        // skipped entirely.
        if (columnCount == columnNames.Length &&
            double.TryParse(values[timeColumnIndex], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double parameter))
        {
          for (int c = 0; c < values.Length - 1; c++)
          {
            if (double.TryParse(values[c], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value))
            {
              // Splines are filled by column position, so data rows are expected to have the same
              // columns as the header.
              newSplines[c].Append(parameter, value);
            }
            else
            {
              // Values that do not parse are stored as zero, so the point still appears on that
              // row.
              newSplines[c].Append(parameter, 0.0);
            }
          }
        }
      }

      // Return splines
      return newSplines;
    }
  }
}
