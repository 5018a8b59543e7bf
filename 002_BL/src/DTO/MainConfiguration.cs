/*
 * Key/value configuration entry with an Encrypted flag. Key and Value both turn null into "" and
 * pass through WithMaxLength, using limits that match their MaxLength attributes (50 and 255).
 */
using Cylerio.CommonLibrary.Extensions;
using System.Runtime.InteropServices;

namespace DTO
{
    [ComVisible(false)]
    public class MainConfiguration
    {
        public int Id { get; set; }
        private string _key;
        [MaxLength(50)]
        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = (value ?? "").WithMaxLength(50);
            }
        }

        private string _value;
        [MaxLength(255)]
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = (value ?? "").WithMaxLength(255);
            }
        }

        public bool Encrypted { get; set; }

        public int GetInt32Value
        {
            // Uses int.Parse on Value, which throws FormatException for non-numeric text such as
            // "" and ArgumentNullException if Value was never set.
            get { return int.Parse(Value); }
        }

    }

}
