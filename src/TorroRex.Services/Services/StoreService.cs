/*
 * Manages store records: creating, editing, listing, soft-deleting, and bulk-importing them from
 * an Excel sheet. Single-store writes and bulk imports both turn their input into a Store entity
 * and check it before the store repository persists it. Reads go straight to the repository and
 * are wrapped in BaseListResponse. The spreadsheet import is a fixed pipeline: open the workbook,
 * check the header row, parse data rows into stores, then save them all with one AddMany call.
 * Because the save comes last, any row that throws aborts the whole import and nothing is stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.StoreModels;
using TorroRex.Entities.API.WebParams;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.StoreModels.Mobile;
using TorroRex.Entities.API.WebParams.Mobile;

namespace TorroRex.Services.Services
{
    public class StoreService : BaseService, IStoreService
    {
        private readonly IStoreRepository _storeRepository;
        private readonly IStoreTypeRepository _storeTypeRepository;

        /// <summary>
        /// Both repositories are resolved once from the service provider and kept for the life of
        /// this service.
        /// </summary>
        public StoreService(IServiceProvider services)
            : base(services)
        {
            _storeRepository = services.GetStoreRepository();
            _storeTypeRepository = services.GetStoreTypeRepository();
        }

        /// <summary>
        /// Returns the stored row re-read through GetDetails, so the caller receives the detail
        /// view with the Id assigned by Add rather than the request echoed back.
        /// </summary>
        public async Task<StoreDetailView> AddStore(AddStoreRequest request, int addedBy)
        {
            if (request == null)
                throw new KSAException(KSAExceptionCode.AddStoreModelEmpty);

            var store = new Store();

            // The request is copied into a fresh entity before validation, so a rejected request
            // never reaches the repository.
            store.ExtractDetails(request);

            ValidateStoreDetails(store);

            store = await _storeRepository.Add(store, addedBy);

            return await _storeRepository.GetDetails(store.Id);
        }

        /// <summary>
        /// Unlike AddStore, an Id of zero or below is rejected up front, because the existing
        /// record must be loaded before the request fields are applied over it.
        /// </summary>
        public async Task<StoreDetailView> EditStoreDetails(UpdateStoreRequest request, int modifiedBy)
        {
            if (request == null || request.Id <= 0)
                throw new KSAException(KSAExceptionCode.WrongStoreId);

            var store = await _storeRepository.Get(request.Id);
            // The loaded entity is overwritten in place and validated afterwards, so the combined
            // result must satisfy the same rules as a new store.
            store.ExtractDetails(request);

            ValidateStoreDetails(store);

            await _storeRepository.Update(store, modifiedBy);
            return await _storeRepository.GetDetails(store.Id);
        }

        /// <summary>
        /// The whole file is parsed in memory before anything is written, so a malformed row
        /// anywhere aborts the import without a partial insert.
        /// </summary>
        public async Task ImportStores(IFormFile file, string sheetName, int? userId)
        {
            using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Open(file.OpenReadStream(), false))
            {
                var workBookPart = spreadsheetDocument.WorkbookPart;
                IEnumerable<SharedStringItem> sharedStringItems = workBookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().ToList();
                // Sheet names are trimmed before comparison but sheetName is not, and First throws
                // when no sheet matches.
                var sheet = workBookPart.Workbook.Sheets.Cast<Sheet>().Where(x => x.Name.Value.Trim() == sheetName).First();
                var worksheetPart = (WorksheetPart)workBookPart.GetPartById(sheet.Id);
                Worksheet workSheetRaw = worksheetPart.Worksheet;

                var workSheet = workSheetRaw.GetFirstChild<SheetData>();

                ParseHeader(workSheet, sharedStringItems.ToList());

                var storeTypes = await _storeTypeRepository.GetAll();
                // Every imported store gets the Id of the first store type returned by GetAll; the
                // header's store type id column is never read.
                List<Store> stores = ParseWorksheet(workSheet, sharedStringItems.ToList(), storeTypes.FirstOrDefault().Id, userId);

                await _storeRepository.AddMany(stores);
            }
        }

        public async Task<BaseListResponse<StoreGridView>> GetStores(StoreGridParameters parameters)
        {
            if (parameters == null)
            {
                throw new KSAException(KSAExceptionCode.WrongParameters);
            }

            return new BaseListResponse<StoreGridView>(await _storeRepository.GetGrid(parameters));
        }

        public async Task<BaseListResponse<ExternalStoreModel>> GetAll()
        {
            var stores = await _storeRepository.GetDetails();
            // Each detail row is mapped one-to-one to the external model with no filtering.
            return new BaseListResponse<ExternalStoreModel>(stores.Select(s => { return ExternalStoreModel.FromStoreDetails(s); }));
        }

        public async Task<BaseListResponse<string>> GetCities()
        {
            var cities = await _storeRepository.GetAllCities();
            // Only the English city names are returned, whatever the caller's language.
            return new BaseListResponse<string>(cities.Select(c => c.CityEN).ToList());
        }

        public async Task<BaseListResponse<string>> GetRegions()
        {
            var regions = await _storeRepository.GetAllRegions();
            // As with cities, only the English region names are returned.
            return new BaseListResponse<string>(regions.Select(c => c.RegionEN).ToList());
        }

        public async Task<StoreTotals> GetStoreTotals(StoreGridParameters parameters)
        {
            if (parameters == null)
            {
                throw new KSAException(KSAExceptionCode.WrongParameters);
            }

            return await _storeRepository.GetStoreTotals(parameters);
        }

        public async Task<StoreDetailView> Get(int id)
        {
            return await _storeRepository.GetDetails(id);
        }

        public async Task<BaseListResponse<Store>> GetAll(StoreParameters parameters)
        {
            if (parameters == null)
            {
                throw new KSAException(KSAExceptionCode.WrongParameters);
            }

            var stores = await _storeRepository.GetAll(parameters);
            return new BaseListResponse<Store>(stores);
        }

        /// <summary>
        /// Mobile parameters are first translated into repository parameters, and the same language
        /// then picks which localized fields each StoreMobileModel exposes.
        /// </summary>
        public async Task<BaseListResponse<StoreMobileModel>> GetStoreMobileView(MobileStoreParameters parameters, ServiceLanguage language)
        {
            if (parameters == null)
            {
                throw new KSAException(KSAExceptionCode.WrongParameters);
            }

            var storesParams = SetFilters(parameters, language);

            var storeResponse = await _storeRepository.GetStoreMobileView(storesParams);
            return new BaseListResponse<StoreMobileModel>(storeResponse.Select(x => StoreMobileModel.FromStore(x, language)));
        }

        public async Task Delete(int id)
        {
            // Find yielding null is the only not-found case handled here; the record is then
            // soft-deleted rather than removed.
            var store = await _storeRepository.Find(id);

            if (store == null)
                throw new KSAException(KSAExceptionCode.NullableStore);

            await _storeRepository.SoftDelete(store);
        }

        /// <summary>
        /// The city filter and the sort both use the column for the requested language, so an
        /// Arabic request filters and sorts ascending by CityAR, and English does the same by
        /// CityEN.
        /// </summary>
        private static StoreParameters SetFilters(MobileStoreParameters parameters, ServiceLanguage language)
        {
            StoreParameters storesParams = new StoreParameters
            {
                SortDir = "ASC",
                Page = parameters.Page,
                PerPage = parameters.PerPage,
            };

            if (language == ServiceLanguage.English)
            {
                storesParams.CityEN = parameters.City;
                storesParams.Sort = "CityEN";
            }
            else
            {
                storesParams.CityAR = parameters.City;
                storesParams.Sort = "CityAR";
            }

            return storesParams;
        }

        /// <summary>
        /// Starts at index 1 to skip the header row that ParseHeader has already checked.
        /// </summary>
        private List<Store> ParseWorksheet(SheetData workSheet, List<SharedStringItem> sharedStringItems, int storeTypeId, int? userId)
        {
            Row[] rows = workSheet.Elements<Row>().ToArray();
            var stores = new List<Store>();

            for (int i = 1; i < rows.Length; i++)
            {
                // A row with fewer than 20 column slots is taken as the end of the data and stops
                // the loop, so rows after it are ignored even if filled; a row that is wide enough
                // but missing a mandatory value throws instead.
                if (!RowHasMandatoryValues(workSheet, rows[i]))
                {
                    break;
                }

                stores.Add(ParseStore(rows[i], sharedStringItems, storeTypeId, userId));
            }

            return stores;
        }

        /// <summary>
        /// Returns false only when the row is too short; otherwise it either throws with the row
        /// index or returns true. Columns 3 and 4 are coordinates, 16 is status, 17 is pickup code,
        /// and 18 and 19 are addresses.
        /// </summary>
        private bool RowHasMandatoryValues(SheetData workSheet, Row row)
        {
            var cells = GetCellsByColumn(row);

            if (cells.Length < 20)
            {
                return false;
            }

            if (IsEmptyCell(cells[3]) || IsEmptyCell(cells[4]) || IsEmptyCell(cells[18]) || IsEmptyCell(cells[19]) || IsEmptyCell(cells[16]))
            {
                throw new KSAException(KSAExceptionCode.StoreCoordinatesError, $"Store coordinates or address is empty: {row.RowIndex}", false);
            }

            if (IsEmptyCell(cells[16]))
            {
                throw new KSAException(KSAExceptionCode.StoreCoordinatesError, $"Store status is empty: {row.RowIndex}", false);
            }

            if (IsEmptyCell(cells[17]))
            {
                throw new KSAException(KSAExceptionCode.StoreCoordinatesError, $"Pickup Location Code is empty: {row.RowIndex}", false);
            }

            return true;
        }

        public static bool IsEmptyCell(Cell cell)
        {
            return cell == null || string.IsNullOrWhiteSpace(cell.InnerText);
        }

        /// <summary>
        /// Returns cells indexed by zero-based column, with null for columns the sheet leaves out,
        /// since Excel does not write empty cells. For example, a row holding only A1 and C1 gives
        /// [A1, null, C1].
        /// </summary>
        public static Cell[] GetCellsByColumn(Row row)
        {
            var result = new List<Cell>();
            foreach (var cell in row.Elements<Cell>())
            {
                int index = result.Count;
                // A cell with no reference is placed in the next free slot.
                string reference = cell.CellReference?.Value;
                if (!string.IsNullOrEmpty(reference))
                {
                    index = 0;
                    // Letters are read as base 26 with A as 1: for "AB12", A gives 1, then B gives
                    // 1*26+2 = 28, and the decrement below makes it index 27.
                    foreach (char c in reference.TakeWhile(char.IsLetter))
                        index = index * 26 + (char.ToUpperInvariant(c) - 'A' + 1);
                    index--;
                }
                // Pads with nulls up to the target column so that later cells land at their true
                // index.
                while (result.Count < index)
                    result.Add(null);
                // An index already inside the list, from an out-of-order or repeated reference,
                // overwrites that slot instead of appending.
                if (index >= 0 && index < result.Count)
                    result[index] = cell;
                else
                    result.Add(cell);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Uses the same column-aligned cells as RowHasMandatoryValues, so empty cells come back as
        /// null through GetSharedStringItemById. Columns 0 and 13 are not read.
        /// </summary>
        private Store ParseStore(Row row, List<SharedStringItem> sharedStringItems, int storeTypeId, int? userId)
        {
            var store = new Store();
            // Audit fields are set here because AddMany receives fully built entities.
            store.AddedBy = userId;
            store.AddedDate = DateTime.UtcNow;
            store.StoreTypeId = storeTypeId;
            Cell[] cells = GetCellsByColumn(row);
            store.NameEN = GetSharedStringItemById(cells[1], sharedStringItems);
            store.NameAR = GetSharedStringItemById(cells[2], sharedStringItems);
            store.Latitude = GetSharedStringItemById(cells[3], sharedStringItems);
            store.Longitude = GetSharedStringItemById(cells[4], sharedStringItems);
            store.CountryEN = GetSharedStringItemById(cells[5], sharedStringItems);
            store.CountryAR = GetSharedStringItemById(cells[6], sharedStringItems);
            store.RegionEN = GetSharedStringItemById(cells[7], sharedStringItems);
            store.RegionAR = GetSharedStringItemById(cells[8], sharedStringItems);
            store.CityEN = GetSharedStringItemById(cells[9], sharedStringItems);
            store.CityAR = GetSharedStringItemById(cells[10], sharedStringItems);
            store.OperatingTimeEN = GetSharedStringItemById(cells[11], sharedStringItems);
            store.OperatingTimeAR = GetSharedStringItemById(cells[12], sharedStringItems);
            store.PhoneNumber = GetSharedStringItemById(cells[14], sharedStringItems);
            store.Email = GetSharedStringItemById(cells[15], sharedStringItems);
            // The status text is turned into ActiveStatus by the StringToEnum extension.
            store.Status = GetSharedStringItemById(cells[16], sharedStringItems).StringToEnum<ActiveStatus>();
            store.PickupLocationCode = GetSharedStringItemById(cells[17], sharedStringItems);
            store.AddressEN = GetSharedStringItemById(cells[18], sharedStringItems);
            store.AddressAR = GetSharedStringItemById(cells[19], sharedStringItems);

            // Country, region and city must be filled in both languages; these columns are not
            // among the ones RowHasMandatoryValues checks.
            if (string.IsNullOrWhiteSpace(store.CountryEN) || string.IsNullOrWhiteSpace(store.CountryAR) ||
            string.IsNullOrWhiteSpace(store.RegionEN) | string.IsNullOrWhiteSpace(store.RegionAR) ||
            string.IsNullOrWhiteSpace(store.CityEN) || string.IsNullOrWhiteSpace(store.CityAR))
            {
                throw new KSAException(KSAExceptionCode.StoreCoordinatesError, $"Address rows empty: {row}", false);
            }

            return store;
        }

        /// <summary>
        /// Reads the first row's cells in stored order rather than through GetCellsByColumn, so the
        /// check assumes all 20 header cells are physically present. Labels are compared
        /// case-insensitively after trimming.
        /// </summary>
        private static void ParseHeader(SheetData workSheet, List<SharedStringItem> sharedStringItems)
        {
            Cell[] headerCells = workSheet.Elements<Row>().FirstOrDefault().Elements<Cell>().ToArray();

            if (!GetSharedStringItemById(headerCells[0], sharedStringItems).ToLowerInvariant().Equals("id") ||
                !GetSharedStringItemById(headerCells[1], sharedStringItems).ToLowerInvariant().Equals("english name") ||
                !GetSharedStringItemById(headerCells[2], sharedStringItems).ToLowerInvariant().Equals("arabic name") ||
                !GetSharedStringItemById(headerCells[3], sharedStringItems).ToLowerInvariant().Equals("latitude") ||
                !GetSharedStringItemById(headerCells[4], sharedStringItems).ToLowerInvariant().Equals("longitude") ||
                !GetSharedStringItemById(headerCells[5], sharedStringItems).ToLowerInvariant().Equals("english country") ||
                !GetSharedStringItemById(headerCells[6], sharedStringItems).ToLowerInvariant().Equals("arabic country") ||
                !GetSharedStringItemById(headerCells[7], sharedStringItems).ToLowerInvariant().Equals("english region") ||
                !GetSharedStringItemById(headerCells[8], sharedStringItems).ToLowerInvariant().Equals("arabic region") ||
                !GetSharedStringItemById(headerCells[9], sharedStringItems).ToLowerInvariant().Equals("english city") ||
                !GetSharedStringItemById(headerCells[10], sharedStringItems).ToLowerInvariant().Equals("arabic city") ||
                !GetSharedStringItemById(headerCells[11], sharedStringItems).ToLowerInvariant().Equals("english operating time") ||
                !GetSharedStringItemById(headerCells[12], sharedStringItems).ToLowerInvariant().Equals("arabic operating time") ||
                !GetSharedStringItemById(headerCells[13], sharedStringItems).ToLowerInvariant().Equals("store type id") ||
                !GetSharedStringItemById(headerCells[14], sharedStringItems).ToLowerInvariant().Equals("phone number") ||
                !GetSharedStringItemById(headerCells[15], sharedStringItems).ToLowerInvariant().Equals("email") ||
                !GetSharedStringItemById(headerCells[16], sharedStringItems).ToLowerInvariant().Equals("status") ||
                !GetSharedStringItemById(headerCells[17], sharedStringItems).ToLowerInvariant().Equals("pickup location code") ||
                !GetSharedStringItemById(headerCells[19], sharedStringItems).ToLowerInvariant().Equals("arabic address") ||
                !GetSharedStringItemById(headerCells[18], sharedStringItems).ToLowerInvariant().Equals("english address"))
            {
                throw new KSAException(KSAExceptionCode.WrongImportSheetHeader);
            }
        }

        /// <summary>
        /// Resolves a cell's display text according to its data type and trims it; a missing cell
        /// gives null.
        /// </summary>
        public static string GetSharedStringItemById(Cell cell, List<SharedStringItem> sharedStringItems)
        {
            if (cell == null)
                return null;

            // For shared-string cells the stored text is a zero-based index into the workbook's
            // string table, so a value of "5" returns the sixth item.
            if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString)
            {
                int id = int.Parse(cell.InnerText);
                return sharedStringItems.ElementAt(id)?.InnerText?.Trim();
            }
            else if (cell.DataType != null && cell.DataType.Value != CellValues.InlineString)
            {
                return cell.CellValue?.Text?.Trim();
            }
            else
            {
                // Cells with no DataType default to numbers in the format, and inline strings keep
                // their text in an InlineString element, so both sources are tried.
                return (cell.CellValue?.Text ?? cell.InlineString?.InnerText)?.Trim();
            }
        }

        /// <summary>
        /// Shared by AddStore and EditStoreDetails. One name in either language is enough, but all
        /// six location fields are required.
        /// </summary>
        private void ValidateStoreDetails(Store store)
        {
            if (string.IsNullOrWhiteSpace(store.NameEN) && string.IsNullOrWhiteSpace(store.NameAR))
                throw new KSAException(KSAExceptionCode.GeneralStoreNameError);

            if (store.StoreTypeId == 0)
                throw new KSAException(KSAExceptionCode.GeneralStoreTypeIdError);

            if (string.IsNullOrWhiteSpace(store.CountryEN) || string.IsNullOrWhiteSpace(store.CountryAR) ||
                string.IsNullOrWhiteSpace(store.RegionEN) | string.IsNullOrWhiteSpace(store.RegionAR) ||
                string.IsNullOrWhiteSpace(store.CityEN) || string.IsNullOrWhiteSpace(store.CityAR) ||
                !decimal.Parse(store.Latitude).IsValidLatitude() || !decimal.Parse(store.Longitude).IsValidLongitude())
            {
                throw new KSAException(KSAExceptionCode.GeneralStoreCoordinatesError);
            }
        }

        /// <summary>
        /// Accepts a comma as the decimal separator by swapping it for the invariant one, so
        /// "24,7136" parses as 24.7136; anything still unparsable throws with the row index.
        /// </summary>
        private decimal ParseCoordinate(string coordinate, Row row)
        {
            coordinate = coordinate.Replace(",", CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
            if (!decimal.TryParse(coordinate, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal lat))
            {
                throw new KSAException(KSAExceptionCode.StoreCoordinatesError, $"Wrong coordinate format in row: {row.RowIndex}", false);
            }
            return lat;
        }
    }
}
