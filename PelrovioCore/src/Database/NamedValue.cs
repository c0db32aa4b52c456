/*
 * Holds one field's value, set directly or read from a database row, and turns it into display
 * text through a shared Decoder. The value is either an integer code, which the Decoder
 * translates, or a fractional number, formatted with one decimal; the _fractional flag selects
 * which of the two stored numbers counts. ReaderHelper.SetNamedValue fills instances from a
 * reader, and StandField derives from this class.
 */
namespace Pelrovio.Core.Database
{
    public class NamedValue
    {
        private Decoder _decoder;

        private string _fieldName;

        private double _floatValue;

        private bool _fractional;

        private int _intValue;

        private bool _isNull;

        public NamedValue(string fieldName, Decoder decoder)
        {
            // Upper-cased to match the Decoder's upper-case keys.
            _fieldName = fieldName.ToUpper();
            // Until a value is set, the value is 0, not fractional and not null.
            _decoder = decoder;
        }

        public NamedValue(string fieldName, int val, Decoder decoder)
            : this(fieldName, decoder)
        {
            _intValue = val;
            _fractional = false;
        }

        public NamedValue(string fieldName, float val, Decoder decoder)
            : this(fieldName, decoder)
        {
            // The float is widened to double.
            _floatValue = val;
            _fractional = true;
        }

        public bool Coded
        {
            get { return _decoder.FieldIsCoded(_fieldName); }
        }

        public string FieldName
        {
            get { return _fieldName; }
        }

        public double FloatValue
        {
            get { return _floatValue; }
        }

        public bool Fractional
        {
            get { return _fractional; }
        }

        public int IntValue
        {
            get { return _intValue; }
        }

        public bool IsNull
        {
            get { return _isNull; }
        }

        public string GetFieldText()
        {
            return _decoder.FieldTextByName(_fieldName.ToUpper());
        }

        public string GetShortValueText()
        {
            // Formats with one decimal without asking the Decoder, so 12.34 gives "12.3" with the
            // current culture's decimal separator.
            if (_fractional)
            {
                return _floatValue.ToString("0.0");
            }

            return _decoder.ShortTextByValue(_fieldName, _intValue);
        }

        public string GetValueText()
        {
            if (_fractional)
            {
                return _floatValue.ToString("0.0");
            }

            // Integer codes go through the Decoder, so an unknown code comes back as its digits.
            return _decoder.TextByValue(_fieldName, _intValue);
        }

        /// <summary>
        /// The text methods do not check IsNull, so after this call they describe the integer 0.
        /// </summary>
        public void SetNullValue()
        {
            _floatValue = 0;
            _intValue = 0;
            _fractional = false;
            _isNull = true;
        }

        public void SetValue(int value)
        {
            _isNull = false;
            _intValue = value;
            _fractional = false;
        }

        public void SetValue(double value)
        {
            _isNull = false;
            _floatValue = value;
            _fractional = true;
        }
    }
}
