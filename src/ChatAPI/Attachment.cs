/*
 * Represents a file attached to a message. It holds either an existing file name, or received
 * bytes that are written at once to a new, uniquely named file in the public data directory.
 */
namespace ChatAPI {
    using System;
    using System.IO;

    public class Attachment {
        public readonly string FileName;

        public Attachment(string fileName) {
            FileName = Util.GuardValue(fileName);
        }

        /// <summary>
        /// With content, fileType is used as a suffix, so ".jpg" gives "&lt;unique id&gt;.jpg".
        /// With null or empty content, the first argument is kept as the whole name.
        /// </summary>
        public Attachment(string fileType, byte[] content) {
            if (content == null || content.Length == 0) {
                FileName = Util.GuardValue(fileType);
            } else {
                FileName = Path.Combine(DataStorage.PublicDataDir, Util.UniqueId.ToString() + fileType);
                File.WriteAllBytes(FileName, content);
            }
        }

        public static readonly Attachment Empty = new Attachment((string)null);

        /// <summary>
        /// Reads the name and then the bytes, so the sender must write them in that order.
        /// </summary>
        public static Attachment Deserialize(Deserializer s) {
            string name = null;
            s.Extract(ref name);
            byte[] attachedContent = null;
            s.Extract(ref attachedContent);
            // A file with no extension comes with an empty name and its bytes.
            if (string.IsNullOrEmpty(name) && (attachedContent == null || attachedContent.Length == 0)) {
                return Attachment.Empty;
            }
            return new Attachment(name, attachedContent);
        }
    }
}
