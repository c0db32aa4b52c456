/*
 * Loads the coded-value dictionaries from an SQLite database once, in the constructor, and then
 * turns field names and integer codes into readable text. ReadFields reads the Fields table into
 * maps keyed by upper-cased field name (numeric code, full text, short text) and collects group
 * titles. ReadValues reads the Lookup table into maps that go from a field code to its value texts
 * and short texts. Lookups never fail: an unknown name comes back unchanged, and an unknown code
 * or value comes back as the number's digits. Names are stored upper-case, so methods that do not
 * convert the name need it upper-case already.
 */
namespace Pelrovio.Core.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Linq;

    public class Decoder
    {
        /// <summary>
        /// Column ordinals of the Fields table as returned by SELECT *; reordering the table's
        /// columns would shift every read.
        /// </summary>
        private const int FIELD_NAME = 0;
        private const int FIELD_TEXT = 1;
        private const int FIELD_UNITS = 2;
        private const int FIELD_CODE = 3;
        private const int FIELD_SHORT = 4;
        /// <summary>
        /// Column ordinals of the Lookup table: field code, value, short text and full text.
        /// </summary>
        private const int VALUE_FIELD = 0;
        private const int VALUE_CODE = 1;
        private const int VALUE_SHORT = 2;
        private const int VALUE_TEXT = 3;

        private bool _loaded;

        /// <summary>
        /// Field code mapped to (value mapped to full text), filled from Lookup rows whose text is
        /// not blank.
        /// </summary>
        private Dictionary<int, Dictionary<int, string>> _dictByCode = new Dictionary<int, Dictionary<int, string>>();
        /// <summary>
        /// Upper-cased field name mapped to its nonzero code; FieldIsCoded reports whether a name
        /// is a key here.
        /// </summary>
        private Dictionary<string, int> _fieldDictByName = new Dictionary<string, int>();
        private Dictionary<string, string> _fieldShortByName = new Dictionary<string, string>();
        private Dictionary<string, string> _fieldTextByName = new Dictionary<string, string>();
        private Dictionary<int, string> _groupByIndex = new Dictionary<int, string>();
        private Dictionary<int, string> _groupByShortName = new Dictionary<int, string>();
        /// <summary>
        /// Group index mapped to a title, filled from Fields rows whose name contains '#'; read by
        /// GroupNameById.
        /// </summary>
        private Dictionary<int, string> _groups = new Dictionary<int, string>();

        private Dictionary<int, Dictionary<int, string>> _shortDictByCode = new Dictionary<int, Dictionary<int, string>>();

        /// <summary>
        /// Reads both tables through the given connection, which must already be open; an exception
        /// from either query passes out of the constructor, and _loaded becomes true only after
        /// both reads finish.
        /// </summary>
        public Decoder(SQLiteConnection connection)
        {
            if (_loaded)
            {
                return;
            }

            ReadFields(connection);
            ReadValues(connection);

            _loaded = true;
        }

        /// <summary>
        /// Returns -1 when the name has no nonzero code; the code-based overloads then find no map
        /// for -1 and return the number as text.
        /// </summary>
        public int FieldCodeByName(string fieldName)
        {
            if (!_loaded)
            {
                return -1;
            }

            if (!_fieldDictByName.ContainsKey(fieldName))
            {
                return -1;
            }

            return _fieldDictByName[fieldName];
        }

        /// <summary>
        /// True only for names whose Fields row had a nonzero code; a row with code 0 still
        /// supplies texts but does not count as coded.
        /// </summary>
        public bool FieldIsCoded(string fieldName)
        {
            if (!_loaded)
            {
                return false;
            }

            return _fieldDictByName.ContainsKey(fieldName);
        }

        /// <summary>
        /// Falls back to the name it was given, so a name with no entry, such as "XYZ", comes back
        /// as "XYZ".
        /// </summary>
        public string FieldShortTextByName(string fieldName)
        {
            if (!_loaded)
            {
                return fieldName;
            }

            if (!_fieldShortByName.ContainsKey(fieldName))
            {
                return fieldName;
            }

            return _fieldShortByName[fieldName];
        }

        public string FieldTextByName(string fieldName)
        {
            if (!_loaded)
            {
                return fieldName;
            }

            if (!_fieldTextByName.ContainsKey(fieldName))
            {
                return fieldName;
            }

            return _fieldTextByName[fieldName];
        }

        /// <summary>
        /// Returns an empty string for an unknown index.
        /// </summary>
        public string GroupNameById(int groupId)
        {
            if (!_groups.ContainsKey(groupId))
            {
                return string.Empty;
            }

            return _groups[groupId];
        }

        /// <summary>
        /// The name is passed through unchanged, so only an upper-case name can match; an unmatched
        /// name gives code -1 and the number as text.
        /// </summary>
        public string ShortTextByValue(string fieldName, int value)
        {
            if (!_loaded)
            {
                return value.ToString();
            }

            var code = FieldCodeByName(fieldName);
            return this.ShortTextByValue(code, value);
        }

        /// <summary>
        /// Example: if code 12 has the short texts {3:"P"}, value 3 gives "P", while value 4, or
        /// any value under an unknown code, gives its digits.
        /// </summary>
        public string ShortTextByValue(int code, int value)
        {
            if (!_loaded)
            {
                return value.ToString();
            }

            if (_shortDictByCode.ContainsKey(code))
            {
                var shortValues = _shortDictByCode[code];
                if (shortValues != null && shortValues.ContainsKey(value))
                {
                    return shortValues[value];
                }

                return value.ToString();   // short name is undefined for this code
            }

            return value.ToString();       // no such field
        }

        public string TextByValue(string fieldName, int value)
        {
            if (!_loaded)
            {
                return value.ToString();
            }

            // Upper-cases the name first, so "kv" and "KV" find the same field.
            int code = FieldCodeByName(fieldName.ToUpper());
            return TextByValue(code, value);
        }

        public string TextByValue(StandFieldType type, int value)
        {
            if (!_loaded)
            {
                return value.ToString();
            }

            // An unmapped type gives an empty name, and so the plain number.
            var fieldName = StandField.FieldNameByType(type);
            return this.TextByValue(fieldName, value);
        }

        public string TextByValue(int code, int value)
        {
            if (!_loaded)
            {
                return value.ToString();
            }

            // Example: if code 12 has the texts {1:"Pine"}, value 1 gives "Pine" and value 7 gives
            // "7".
            if (_dictByCode.ContainsKey(code))
            {
                var values = _dictByCode[code];
                if (!values.ContainsKey(value))
                {
                    return value.ToString();
                }

                return values[value];
            }

            return value.ToString();
        }

        public List<ComboValue> ValuesForField(StandFieldType type, List<int> limitTo)
        {
            // Keeps only the items whose value is in limitTo, in the order of the unfiltered list.
            return ValuesForField(type).Where(item => limitTo.Contains(item.Value)).ToList();
        }

        public List<ComboValue> ValuesForField(StandFieldType type)
        {
            // Makes one ComboValue for each Lookup entry with a full text under the field's code;
            // short texts are not used, and a field without entries gives an empty list.
            List<ComboValue> list = new List<ComboValue>();

            string fieldName = StandField.FieldNameByType(type);
            int code = FieldCodeByName(fieldName.ToUpper());

            if (_dictByCode.ContainsKey(code))
            {
                var dict = _dictByCode[code];

                list.AddRange(dict.ToList().Select(val => new ComboValue { Value = val.Key, Text = val.Value }));
            }

            return list;
        }

        /// <summary>
        /// Skips rows with a null code or a blank name. When a name appears in several rows, the
        /// first row supplies its text, code and short text, because each map is written only while
        /// the key is absent.
        /// </summary>
        private void ReadFields(SQLiteConnection conn)
        {
            using (var command = conn.CreateCommand())
            {
                command.CommandText = "SELECT * FROM Fields";
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (reader.IsDBNull(FIELD_CODE))
                        {
                            continue;
                        }

                        // Stored upper-cased, which is why every lookup by name needs an
                        // upper-case name.
                        var fieldName = reader.GetString(FIELD_NAME).ToUpper();
                        var fieldText = reader.IsDBNull(FIELD_TEXT) ? null : reader.GetString(FIELD_TEXT);
                        var fieldCode = reader.GetInt32(FIELD_CODE);
                        var fieldShort = reader.GetNotNullString(FIELD_SHORT);
                        if (string.IsNullOrWhiteSpace(fieldName))
                        {
                            continue;
                        }

                        // A name containing '#' is read as a group entry whose last two characters
                        // give the index, so "G#07" gives group 7 with the row's text. A name
                        // shorter than two characters throws in Substring and is ignored by the
                        // empty catch, and a non-numeric ending is skipped by TryParse. A later
                        // row with the same index overwrites the title, and the row still goes on
                        // to the maps below.
                        if (fieldName.Contains("#"))
                        {
                            try
                            {
                                int groupIndex;
                                if (int.TryParse(fieldName.Substring(fieldName.Length - 2), out groupIndex))
                                {
                                    _groups[groupIndex] = fieldText;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        if (!_fieldTextByName.ContainsKey(fieldName) && fieldText != null)
                        {
                            _fieldTextByName[fieldName] = fieldText;
                        }

                        // Code 0 is not recorded, so the field counts as not coded.
                        if (fieldCode != 0 && !_fieldDictByName.ContainsKey(fieldName))
                        {
                            _fieldDictByName[fieldName] = fieldCode;
                        }

                        // A blank short name is left out, so FieldShortTextByName falls back to the
                        // field name.
                        if (!_fieldShortByName.ContainsKey(fieldName) && !string.IsNullOrWhiteSpace(fieldShort))
                        {
                            _fieldShortByName[fieldName] = fieldShort;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Skips rows with a null field code or value. Text and short text are stored separately,
        /// so a value can have one without the other, and the first row for each code and value
        /// pair wins.
        /// </summary>
        private void ReadValues(SQLiteConnection conn)
        {
            using (var command = conn.CreateCommand())
            {
                command.CommandText = "SELECT * FROM Lookup";
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (reader.IsDBNull(VALUE_FIELD) || reader.IsDBNull(VALUE_CODE))
                        {
                            continue;
                        }

                        var code = reader.GetInt32(VALUE_FIELD);
                        var text = reader.GetNotNullString(VALUE_TEXT);
                        var val = reader.GetInt32(VALUE_CODE);
                        var shortText = reader.GetNotNullString(VALUE_SHORT);

                        if (!string.IsNullOrWhiteSpace(text))
                        {
                            if (!_dictByCode.ContainsKey(code))
                            {
                                _dictByCode[code] = new Dictionary<int, string>();
                            }

                            var valueDict = _dictByCode[code];
                            if (!valueDict.ContainsKey(val))
                            {
                                valueDict[val] = text;
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(shortText))
                        {
                            if (!_shortDictByCode.ContainsKey(code))
                            {
                                _shortDictByCode[code] = new Dictionary<int, string>();
                            }

                            var shortValueDict = _shortDictByCode[code];
                            if (!shortValueDict.ContainsKey(val))
                            {
                                shortValueDict[val] = shortText;
                            }
                        }
                    }
                }
            }
        }
    }
}
