// Part of the Unity engine stand-in: stands in for UnityEngine.TextAsset (a text or binary file asset).
using System.IO;
using System.Text;

namespace UnityEngine {
    public class TextAsset : Object {
        private byte[] m_bytes = new byte[0];
        private string m_text;

        // Stand-in for the host (Unity 2017 has it too): a text asset made in code, e.g. for a serialized field.
        public TextAsset(string text) {
            m_text = text ?? string.Empty;
            m_bytes = Encoding.UTF8.GetBytes(m_text);
        }

        internal TextAsset(string name, byte[] bytes) {
            this.name = name;
            m_bytes = bytes ?? new byte[0];
        }

        // The file's raw bytes.
        public byte[] bytes {
            get { return m_bytes; }
        }

        // The file decoded as text (UTF-8 unless a byte order mark says otherwise; the mark is not part of the text).
        public string text {
            get {
                if (m_text == null) {
                    m_text = Decode(m_bytes, Encoding.UTF8);
                }
                return m_text;
            }
        }

        internal static string Decode(byte[] data, Encoding fallback) {
            if (data == null || data.Length == 0) {
                return string.Empty;
            }
            using (StreamReader reader = new StreamReader(new MemoryStream(data), fallback, true)) {
                return reader.ReadToEnd();
            }
        }
    }
}
