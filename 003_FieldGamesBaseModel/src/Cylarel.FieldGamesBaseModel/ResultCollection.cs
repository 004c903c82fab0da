using System.Collections.ObjectModel;
using System.Text;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;

namespace Cylarel.FieldGamesBaseModel {
    public class ResultCollection : ObservableCollection<Result> {
        public static ResultCollection FromStoreString(string storeString) {

            storeString = System.Uri.UnescapeDataString(storeString);
            storeString = DecodeEncodedNonAsciiCharacters(storeString);
            var ser = new DataContractJsonSerializer(typeof(ResultCollection));
            var ms = new MemoryStream(Encoding.UTF8.GetBytes(storeString));

            return ser.ReadObject(ms) as ResultCollection;
        }

        public string ToStoreString() {
            using (var ms = new MemoryStream()) {
                new DataContractJsonSerializer(this.GetType()).WriteObject(ms, this);
                var data = ms.ToArray();
                var result = Encoding.UTF8.GetString(data, 0, data.Length);
                return System.Uri.EscapeDataString(EncodeNonAsciiCharacters(result));
            }
        }
        private static string EncodeNonAsciiCharacters(string value) {
            var sb = new StringBuilder();
            foreach (char c in value) {
                // The loop runs over UTF-16 code units, so a surrogate pair becomes two escapes of
                // four hex digits each.
                if (c > 127 || c == '\'') {
                    // Этот символ закодирован как \uXXXX. XXXX — это шестнадцатеричный
                    // код Unicode для символа.
                    sb.Append("\\u" + ((int)c).ToString("x4"));
                }
                else {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
        private static string DecodeEncodedNonAsciiCharacters(string value) {
            return Regex.Replace(
                    value,
                    @"\\u(?<Value>[a-zA-Z0-9]{4})",
                    m => {
                        return ((char)int.Parse(m.Groups["Value"].Value, System.Globalization.NumberStyles.HexNumber)).ToString();
                    });
        }
    }
}
