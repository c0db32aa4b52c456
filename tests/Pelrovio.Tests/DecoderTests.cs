/*
 * Checks how Decoder turns field names and coded values into texts, and how the reader extensions,
 * NamedValue, StandField and the ComboBox helper rely on it. Each test instance makes its own
 * SQLite file in the temp folder, runs the shipped Dictionary.sql on it, inserts field and lookup
 * rows that include case duplicates, NULL codes, a code of 0 and a NULL text, and only then
 * constructs the Decoder; Dispose removes the file. The expectations record the fallback used
 * whenever a name, value or text is missing.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pelrovio.Core;
using Pelrovio.Core.Database;
using Xunit;

namespace Pelrovio.Tests
{
    public class DecoderTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, so each test gets its own database file.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db3");
        private readonly SQLiteConnection _connection;
        private readonly Decoder _decoder;

        /// <summary>
        /// A dictionary built from PelrovioCore's shipped schema.
        /// </summary>
        public DecoderTests()
        {
            _connection = new SQLiteConnection("Data Source=" + _file);
            _connection.Open();
            // Read from the test output folder, so Dictionary.sql has to be there; it creates the
            // Fields and Lookup tables filled below.
            Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "Dictionary.sql")));
            // VMR and vmr differ only in case; TextByValue("vmr", 1) is expected to reach code 10,
            // not 99.
            AddField("VMR", "Преобладающая порода", 10, "Порода");
            AddField("vmr", "Повтор", 99, "П");
            AddField("BON", "Бонитет", 11, "Бон");
            // NOCODE has a NULL code, PL and GR#12 a code of 0, TIP a NULL text; GR#12 is where
            // GroupNameById(12) is expected to find its name.
            AddField("NOCODE", "Без кода", null, "НК");
            AddField("PL", "Площадь", 0, "");
            AddField("GR#12", "Таксация", 0, "");
            AddField("TIP", null, 12, "Тип");
            // Field 10 also gets a second code 1, a blank short text for code 3 and a NULL code,
            // so only Сосна, Ель and Берёза are expected from ValuesForField.
            AddValue(10, 1, "С", "Сосна");
            AddValue(10, 2, "Е", "Ель");
            AddValue(10, 1, "Х", "Повтор");
            AddValue(10, 3, "", "Берёза");
            AddValue(10, null, "Н", "Без кода");
            AddValue(11, 1, "I", "Первый");
            _decoder = new Decoder(_connection);
        }

        public void Dispose()
        {
            // Finalizers run before the delete so that SQLite objects not yet finalized no longer
            // hold the file.
            _connection.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            File.Delete(_file);
        }

        [Fact]
        public void CodedValuesDecodeToTheirTexts()
        {
            Assert.Equal("Сосна", _decoder.TextByValue("vmr", 1));
            // MainSpecies is expected to resolve to field code 10, Bonitet to 11.
            Assert.Equal("Ель", _decoder.TextByValue(StandFieldType.MainSpecies, 2));
            Assert.Equal("Берёза", _decoder.TextByValue(10, 3));
            Assert.Equal("С", _decoder.ShortTextByValue("VMR", 1));
            Assert.Equal("Первый", _decoder.TextByValue(StandFieldType.Bonitet, 1));
            Assert.Equal("Преобладающая порода", _decoder.FieldTextByName("VMR"));
            Assert.Equal("Порода", _decoder.FieldShortTextByName("VMR"));
            Assert.Equal(10, _decoder.FieldCodeByName("VMR"));
            Assert.True(_decoder.FieldIsCoded("VMR"));
            Assert.Equal("Таксация", _decoder.GroupNameById(12));
            Assert.Equal(new[] { "Сосна", "Ель", "Берёза" }, _decoder.ValuesForField(StandFieldType.MainSpecies).Select(v => v.Text));
            // Only listed codes that exist are kept, in the dictionary's order: 3, 2, 8 gives 2,
            // 3.
            Assert.Equal(new[] { 2, 3 }, _decoder.ValuesForField(StandFieldType.MainSpecies, new[] { 3, 2, 8 }.ToList()).Select(v => v.Value));
        }

        [Fact]
        public void DictionaryRules()
        {
            // Unknown fields and values give the number as text.
            Assert.Equal("9", _decoder.TextByValue("VMR", 9));
            Assert.Equal("5", _decoder.TextByValue("XYZ", 5));
            Assert.Equal("XYZ", _decoder.FieldTextByName("XYZ"));
            Assert.Equal("XYZ", _decoder.FieldShortTextByName("XYZ"));
            // An unknown group id gives an empty string, a field type with no values an empty
            // list.
            Assert.Equal(string.Empty, _decoder.GroupNameById(5));
            Assert.Empty(_decoder.ValuesForField(StandFieldType.StandAge));
            // The short text form does not uppercase the name; a blank short text falls back.
            Assert.Equal("1", _decoder.ShortTextByValue("vmr", 1));
            // Code 3 has a blank short text, so its number is shown.
            Assert.Equal("3", _decoder.ShortTextByValue(10, 3));
            // Rows with a NULL code are skipped; a code of 0 is not coded but keeps its texts.
            Assert.Equal("NOCODE", _decoder.FieldTextByName("NOCODE"));
            // A field whose only row has a NULL code gives -1.
            Assert.Equal(-1, _decoder.FieldCodeByName("NOCODE"));
            Assert.False(_decoder.FieldIsCoded("PL"));
            Assert.Equal("Площадь", _decoder.FieldTextByName("PL"));
            Assert.Equal("PL", _decoder.FieldShortTextByName("PL"));
            // A NULL text falls back to the name; the row still counts.
            Assert.Equal("TIP", _decoder.FieldTextByName("TIP"));
            Assert.Equal(12, _decoder.FieldCodeByName("TIP"));
            // On duplicates the first row wins.
            Assert.Equal(10, _decoder.FieldCodeByName("VMR"));
            Assert.Equal("Сосна", _decoder.TextByValue(10, 1));
        }

        [Fact]
        public void ReaderValuesBecomeNamedValues()
        {
            Execute("CREATE TABLE Stand (VMR INT, PL REAL, NAME TEXT, BON INT)");
            using (var command = new SQLiteCommand("INSERT INTO Stand VALUES (@vmr, @pl, @name, @bon)", _connection))
            {
                command.Parameters.AddWithValue("@vmr", 2);
                command.Parameters.AddWithValue("@pl", 12.34);
                command.Parameters.AddWithValue("@name", "12а");
                command.Parameters.AddWithValue("@bon", DBNull.Value);
                command.ExecuteNonQuery();
            }

            using (var command = new SQLiteCommand("SELECT * FROM Stand", _connection))
            using (var reader = command.ExecuteReader())
            {
                Assert.True(reader.Read());
                // INT, REAL and TEXT columns map to Int, Double and String.
                Assert.Equal(new[] { DbValueType.Int, DbValueType.Double, DbValueType.String }, Enumerable.Range(0, 3).Select(i => reader.GetValueType(i)).ToArray());
                // On the NULL column the GetNotNull readers give 0, 0.0 and an empty string.
                Assert.Equal(0, reader.GetNotNullInt32(3));
                Assert.Equal(0.0, reader.GetNotNullDouble(3));
                Assert.Equal(string.Empty, reader.GetNotNullString(3));
                Assert.Equal("12а", reader.GetNotNullString(2));

                var species = StandField.GetField(StandFieldType.MainSpecies, _decoder);
                // The 2 read is decoded through field 10 to Ель, short text Е.
                reader.SetNamedValue(0, species);
                Assert.Equal("Ель", species.GetValueText());
                Assert.Equal("Е", species.GetShortValueText());
                Assert.Equal("Преобладающая порода", species.GetFieldText());
                Assert.True(species.Coded);

                // PL is uncoded, so 12.34 is shown to one decimal, 12,3, in both forms.
                var area = new NamedValue("pl", _decoder);
                reader.SetNamedValue(1, area);
                Assert.Equal("12,3", area.GetValueText());
                Assert.Equal("12,3", area.GetShortValueText());

                // A text column leaves the value as it was; a NULL marks it null.
                reader.SetNamedValue(2, species);
                Assert.Equal(2, species.IntValue);
                // Starts at 1 so that the NULL read is seen to clear it.
                var bonitet = new NamedValue("BON", 1, _decoder);
                reader.SetNamedValue(3, bonitet);
                Assert.True(bonitet.IsNull);
            }

            Assert.Equal("_10AMZ", StandField.FieldNameByType(StandFieldType.StandAge));
            Assert.Equal("GIR", StandField.FieldNameByType(StandFieldType.SubCompany));
            Assert.Equal(string.Empty, StandField.FieldNameByType((StandFieldType)99));
        }

        [Fact]
        public void ComboBoxSelectsByCode()
        {
            using (var combo = new ComboBox())
            {
                var items = _decoder.ValuesForField(StandFieldType.MainSpecies);
                combo.Items.AddRange(items.Cast<object>().ToArray());
                // Matching is by code: 2 selects the second item, Ель; the unknown code 42 leaves
                // the selection as it was.
                combo.SetSelectedItem(2);
                Assert.Same(items[1], combo.SelectedItem);
                Assert.Equal("Ель", combo.Text);

                combo.SetSelectedItem(42);
                Assert.Same(items[1], combo.SelectedItem);
            }
        }

        private void Execute(string sql)
        {
            using (var command = new SQLiteCommand(sql, _connection))
            {
                command.ExecuteNonQuery();
            }
        }

        private void AddField(string name, string text, int? code, string shortName)
        {
            // The third Fields column is always written as an empty string.
            using (var command = new SQLiteCommand("INSERT INTO Fields VALUES (@name, @text, '', @code, @short)", _connection))
            {
                command.Parameters.AddWithValue("@name", name);
                // A null argument becomes DBNull, so the column holds SQL NULL.
                command.Parameters.AddWithValue("@text", (object)text ?? DBNull.Value);
                command.Parameters.AddWithValue("@code", (object)code ?? DBNull.Value);
                command.Parameters.AddWithValue("@short", shortName);
                command.ExecuteNonQuery();
            }
        }

        private void AddValue(int field, int? code, string shortText, string text)
        {
            using (var command = new SQLiteCommand("INSERT INTO Lookup VALUES (@field, @code, @short, @text)", _connection))
            {
                command.Parameters.AddWithValue("@field", field);
                command.Parameters.AddWithValue("@code", (object)code ?? DBNull.Value);
                command.Parameters.AddWithValue("@short", shortText);
                command.Parameters.AddWithValue("@text", text);
                command.ExecuteNonQuery();
            }
        }
    }
}
