using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.RawDataPlugin.Actions;
using Brimerel.DataImport.Utilities;
using Brimerel.Informatics.CDS.Processing;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using DataImport = Brimerel.DataImport.Utilities;
using ProcessingDataDefinitions=Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using System.Text.RegularExpressions;

namespace Brimerel.DataImport.AtlasImportPlugin
{
    /// <summary>
    /// Generator for custom fields from imported Atlas data.
    /// </summary>
    internal static class CustomFieldGenerator
    {
        /// <summary>
        /// IgnoreCase lets column IDs match property names whatever their case.
        /// </summary>
        private const BindingFlags PropertyBindingFlags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

        /// <summary>
        /// Gets the property info.
        /// </summary>
        /// <param name="columnID">The column ID.</param>
        /// <param name="type">The type.</param>
        /// <param name="propertyInfo">The property info.</param>
        /// <param name="id">The ID.</param>
        /// <param name="alternateID">The alternate ID.</param>
        private static void GetPropertyInfo(string columnID, Type type, out PropertyInfo propertyInfo, out string id, out string alternateID)
        {
            id = columnID;
            // This follows a chain of ColumnID attributes, where each property's column ID names
            // the next property to look up. The chain stops at a missing property, a property
            // without a column ID, or an information-only attribute.
            while (true)
            {
                propertyInfo = type.GetProperty(id, PropertyBindingFlags);
                if (propertyInfo == null)
                {
                    // propertyInfo stays null here, so the caller skips the column, even if
                    // earlier steps found properties.
                    id = columnID;
                    alternateID = columnID;
                    break;
                }

                var useInformationOnly = ColumnIDAttribute.UseInformationOnly(propertyInfo);
                var currentID = ColumnIDAttribute.GetColumnID(propertyInfo);
                if (currentID == null)
                {
                    id = columnID;
                    alternateID = columnID;
                    break;
                }

                // On an information-only attribute, id keeps the property name reached so far for
                // mapping, and only the dictionary lookup ID changes.
                if (useInformationOnly)
                {
                    alternateID = currentID;
                    break;
                }

                id = currentID;
            }
        }

        /// <summary>
        /// Creates custom fields from Atlas data.
        /// </summary>
        public static void CreateCustomFields<T>(ICustomFieldCollection fieldCollection, WorkbookData workbook, uint tableID, IEnumerable<string> columnIDs)
        {
            // With a null collection or workbook, nothing is created and no error is raised.
            if (null == fieldCollection || null == workbook)
            {
                return;
            }

            var type = typeof(T);

            // Only extended-dictionary columns of this table are searched.
            var columns = workbook.ExtendedDictionary.FilterByTableId(tableID);

            foreach (var columnID in columnIDs)
            {
                string id;
                PropertyInfo propertyInfo;
                string alternateID;
                GetPropertyInfo(columnID, type, out propertyInfo, out id, out alternateID);
                if (propertyInfo == null)
                {
                    continue;
                }

                // The dictionary lookup uses alternateID, while the field mapping uses id. The two
                // differ only after an information-only attribute.
                var column = GetColumnByColumnID(columns, alternateID);
                if (null == column)
                {
                    if (string.Compare(columnID, "instr_mth_id", StringComparison.OrdinalIgnoreCase) != 0) // Doesn't have an entry in extended dictionary but it does exist in data headers, just use predefined name
                    {
                        // the column is not found, skip the column.
                        continue;
                    }
                    else
                    {
                        column = new ProcessingDataDefinitions.cfs_exdd_data();
                        column.ColumnName = "Instrument Method";

                    }
                }



                var typeFromProperty = propertyInfo.PropertyType;
                // The mapping name is a property name, which lets PopulateCustomFields find the
                // property again through MappingName.
                var mappingName = id;
                var shortName = column.ColumnName;
                // The long name is always the same as the short name.
                var longName = shortName;
                // rename the short name of the column. The reason is a quick fix for the issue that
                //  the short name, especially the column in CFS_VRES table and CFS_VSUM, is not
                //  unique among the tables.
                if (shortName == "Dummy Name" &&
                    type == typeof(ProcessingDataDefinitions.cfs_vsam_data) && (columnID.StartsWith("ISTD_CONC", StringComparison.OrdinalIgnoreCase)))
                {
                    // Issue-624 [Atlas]Some considerations for importing.atl native files
                    // 1. Workbook file has compliance info (cfs_exdd)
                    // 2. cfs_vsam_data corresponds to Vial Conc_MPP Results or/and Wgt to Vol Results
                    // 3. Wgt to Vol Results don't exist for there is no "ISTD_id" in the Dummy Name of cfs_vsam_data
                    // 4. ISTD concentration is "cfs_vsam_data.ISTD_CONC7anZ5lLKusUi9oB4RfWw". Its "pk_column" is "Dummy Name"
                    // 5. Its name should be consistent with Torrerix.
                    // 
                    // NOTE: For the above scenario, we don't change the ISTD name of cfs_vsam_data if the Wgt to Vol Results ISTD is in CFS_VRES
                    continue;
                }
                else if (type == typeof(ProcessingDataDefinitions.cfs_vsam_data) && columnID.StartsWith("ISTD_CONC", StringComparison.OrdinalIgnoreCase))
                {
                    // Issue-1096 Improve handling for naming custom fields with duplicate short names 
                    // 1. ISTD Conc custom field has the same ShortName and LongName as ISTD_CONC in VIAL_CONCS_MPP_Results therefore the custom field already exists in the collection
                    // 2. WGT2VOL Result has ISTD_CONC in CFS_VSAM with name = "Dummy Name"
                    // 3. ISTD_CONC in CFS_VRES exists for VIAL_CONCS_MPP_Results
                    // 4. Should the column be found in CFS_VRES, continue with the existing custom field
                    string existingName;

                    // NOTE: In order to get the correct custom field we must not depend on ColumnIDs which differ between tables

                    // Only create the custom field if its short name is not used yet and there is an ISTD with that name
                    if (fieldCollection.IsShortNameUsed(shortName, out existingName) || !IstdNameExists(workbook, shortName))
                    {
                        continue;
                    }
                }

                CreateCustomField(fieldCollection, workbook, mappingName, shortName, longName, typeFromProperty);
            }
        }

        /// <summary>
        /// True if any ISTD entry of any sample has exactly this name, compared case-sensitively.
        /// With no samples it returns false.
        /// </summary>
        private static bool IstdNameExists(WorkbookData workbook, string istdName)
        {
            var result = workbook.SampleDataEntries.
                SelectMany(sampleData => sampleData.IstdEntries).
                Any((istdEntry) => istdName == istdEntry.pk_name);
            return result;
        }

        /// <summary>
        /// Creates a custom field from type.
        /// </summary>
        public static void CreateCustomField(ICustomFieldCollection fieldCollection, WorkbookData workbook, string mappingName, string shortName, string longName, Type propertyType)
        {
            ICustomField customField;
            CustomFieldManager.TryGetOrCreateCustomFieldFromType(fieldCollection, mappingName, shortName, longName, propertyType, out customField);

            // Extra logic for TypeNumeric custom fields: get the number of digits from the disp_format in the workbook extended dictionary display info
            if (customField.TypeDefinition is TypeNumeric)
            {                
                // Digits are taken from disp_format only for double and float properties. Other
                // numeric types keep what the manager set.
                if (propertyType == typeof(double) || propertyType == typeof(float))
                {
                    // The display info is matched on mappingName, case-insensitively, and the
                    // first match wins.
                    ProcessingDataDefinitions.cfs_exdi_data entry = workbook.ExtendedDictionaryDisplayInformation.Where(
                        displayInfo => displayInfo.ColumnId.Equals(mappingName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if (entry != null)
                    {                        
                        Regex incrementingNumberRegex = new Regex("\\d+");

                        // disp_format looks like: %10.4f, but could also be in other non-floating represenations so just test for digits
                        Match firstMatch = incrementingNumberRegex.Match(entry.DispFormat);

                        const int recommendedMax = 6;
                        // Only the first run of digits counts. "%10.4f" gives 10 digits, and a
                        // format with no digits such as "%g" keeps 6.
                        int newDigits = recommendedMax;

                        if (firstMatch.Success)
                        {                            
                            // just try to parse the first digits, for example "10" of 10.4 (we don't need to do anything with those other digits here)
                            int.TryParse(firstMatch.Value, out newDigits);
                        }

                        (customField.TypeDefinition as TypeNumeric).Digits = newDigits;
                    }
                }
            }
        }

        /// <summary>
        /// Populates custom fields from Atlas data.
        /// </summary>
        public static void PopulateCustomFields<T>(ICustomFieldValueCollection valueCollection, T data)
        {
            var type = typeof(T);
            foreach (var customFieldValue in valueCollection)
            {
                // Each field is handled on its own, so a failing property or population only skips
                // that field.
                try
                {
                    // The short name is the key for populating the value, and the mapping name
                    // locates the property.
                    var columnID = customFieldValue.CustomField.ShortName;
                    var mappingName = customFieldValue.CustomField.MappingName;
                    var propertyInfo = type.GetProperty(mappingName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                    if (propertyInfo == null)
                    {
                        continue;
                    }

                    var value = propertyInfo.GetValue(data, null);
                    CustomFieldManager.TryPopulateCustomField(valueCollection, columnID, value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="T:ProcessingDataDefinitions.cfs_exdd_data"/> object by column ID.
        /// </summary>
        /// <param name="columns">The columns.</param>
        /// <param name="columnID">The column ID.</param>
        /// <returns>The desired <see cref="T:ProcessingDataDefinitions.cfs_exdd_data"/> object, or null if none found.</returns>
        private static ProcessingDataDefinitions.cfs_exdd_data  GetColumnByColumnID(IEnumerable<ProcessingDataDefinitions.cfs_exdd_data> columns, string columnID)
        {
            // The match is case-insensitive and the first one wins. Null is returned when no
            // column matches.
            return columns.Where(column => string.Equals(column.ColumnId, columnID, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
        }    
    }
}
