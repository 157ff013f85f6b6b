/*
 * Builds an xlsx file in memory and returns its bytes. Both public methods first turn the records'
 * type into a list of columns (header text, property to read, optional number format) and hand it
 * to Write, which lays out one bold header row followed by one row per record. Only the way the
 * columns are chosen differs between the two entry points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ClosedXML.Excel;
using TorroRex.Services.Exporting.Contracts;
using TorroRex.Services.Exporting.Models;

namespace TorroRex.Services.Exporting
{
    // Writes records to one xlsx sheet: Export takes the columns the records' XlsFormat attributes name (in their order,
    // with their headers and number formats), ExportV2 every public readable property.
    public class ExcelExportService : IExcelExportService
    {
        public byte[] Export<T>(string name, List<T> records)
        {
            // The column instructions are taken from the first record alone; an empty list gives
            // no columns, so the sheet is blank.
            var instructions = records.Any() ? ExportInstruction.Construct(records[0]).ToList() : new List<ExportInstruction>();
            // Each instruction's property name is looked up on T by name, so it must match a
            // public property of T.
            var columns = instructions.Select(i => (i.Header, Property: typeof(T).GetProperty(i.Property), i.Format)).ToList();
            return Write(name, records, columns);
        }

        public byte[] ExportV2<T>(string name, List<T> records)
        {
            var columns = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead)
                .Select(p => (Header: p.Name, Property: p, Format: (string)null)).ToList();
            return Write(name, records, columns);
        }

        private static byte[] Write<T>(string name, List<T> records, List<(string Header, PropertyInfo Property, string Format)> columns)
        {
            using var workbook = new XLWorkbook();
            // Excel sheet names are capped at 31 characters, so a 40-character name keeps only its
            // first 31; a blank or whitespace name becomes Sheet1.
            var sheet = workbook.Worksheets.Add(string.IsNullOrWhiteSpace(name) ? "Sheet1" : new string(name.Take(31).ToArray()));
            for (var c = 0; c < columns.Count; c++)
            {
                // Row 1 holds the headers; ClosedXML cells are 1-based, so column index c is
                // written to column c + 1.
                sheet.Cell(1, c + 1).Value = columns[c].Header;
                sheet.Cell(1, c + 1).Style.Font.Bold = true;
            }
            for (var r = 0; r < records.Count; r++)
            {
                for (var c = 0; c < columns.Count; c++)
                {
                    // Records start at row 2, below the header, so record 0 goes to row 2 and
                    // record 5 to row 7.
                    var cell = sheet.Cell(r + 2, c + 1);
                    cell.Value = XLCellValue.FromObject(columns[c].Property.GetValue(records[r]));
                    // A number format is applied only when the column has one; ExportV2 columns
                    // never do, so their cells keep ClosedXML's default format.
                    if (!string.IsNullOrEmpty(columns[c].Format))
                    {
                        cell.Style.NumberFormat.Format = columns[c].Format;
                    }
                }
            }
            using var stream = new MemoryStream();
            // The workbook is saved to a memory stream and its contents copied out as a byte array
            // before both are disposed.
            workbook.SaveAs(stream);
            return stream.ToArray();
        }
    }
}
