/*
 * Generates a line layout on one cell a million times, keeps each layout whose patterns under all
 * of the tried rotations are new, and writes the kept 36-character patterns to output.csv, one per
 * line.
 */
using System.Collections.Generic;
using System.Text;
using HexaLines.GameObjects.Cells;
using System.IO;

namespace HexaLines.Other
{
    public class Helpers
    {
        public void GenerateListOfCells2()
        {
            Cell actualCell = new Cell();
            // Keys are 36-character strings over MiddleLines read row by row, 'x' for true and '-'
            // for false; each value is the count of true diagonal entries.
            Dictionary<string, int> possibilities = new Dictionary<string, int>();

            for (int i = 0; i < 1000000; i++)
            {
                actualCell.OldGenerateLines();
                string pattern = "";
                bool matched = false;

                // j runs from 0 to 6, so the cell is rotated seven times, and a hit on any of the
                // seven patterns marks the layout as already known.
                for (int j = 0; j <= 6; j++)
                {
                    actualCell.RotateLines(1);
                    StringBuilder sb = new StringBuilder();

                    for (int x = 0; x < 6; x++)
                    {
                        for (int y = 0; y < 6; y++)
                        {
                            if (actualCell.MiddleLines[x, y])
                                sb.Append('x');
                            else
                                sb.Append('-');
                        }
                    }

                    pattern = sb.ToString();
                    if (possibilities.ContainsKey(pattern))
                        matched = true;
                }

                // The stored key is the pattern from the last rotation, which the loop has just
                // checked, so Add never meets a duplicate key.
                if (!matched)
                {
                    int count = 0;
                    for (int x = 0; x < 6; x++)
                        if (actualCell.MiddleLines[x, x])
                            count++;
                    possibilities.Add(pattern, count);
                }
            }

            // The path is relative, so the file lands in the current working directory, and
            // FileMode.Create overwrites any earlier output.
            FileStream fs = new FileStream("output.csv", FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            foreach (var item in possibilities)
            {
                sw.WriteLine(item.Key);
            }
            sw.Close();
            fs.Close();    
        }
    }
}
