/*
 * Detects a text file's encoding from its byte order mark and re-encodes a file in place.
 * GetFileCode reads only the first two bytes and falls back to the ANSI code page. changeFileCode
 * decodes the file with the given old encoding and writes it to a sibling .temp file with the new
 * encoding. It then deletes the original and renames the temp file into its place. The two methods
 * do not call each other.
 */
namespace Garnonex
{
    using System;
    using System.IO;
    using System.Text;

    internal class FileCodeConvert
    {
        /// <summary>
        /// 给定文件的路径，读取文件的二进制数据，判断文件的编码类型
        /// </summary>
        /// <param name="filename">文件路径</param>
        /// <returns>文件的编码类型</returns>
        public static System.Text.Encoding GetFileCode(string filename)
        {
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            byte[] buffer = br.ReadBytes(2);

            System.Text.Encoding _encode = System.Text.Encoding.Default;


            // Every byte order mark handled here starts with 0xEF or higher, so any lower first
            // byte, or a file shorter than two bytes, goes straight to the ANSI default. UTF-8 is
            // recognised from its first two mark bytes only.
            if (buffer.Length == 2 && buffer[0] >= 0xEF)
            {
                if (buffer[0] == 0xEF && buffer[1] == 0xBB)
                {

                    _encode = System.Text.Encoding.UTF8;

                }
                else if (buffer[0] == 0xFE && buffer[1] == 0xFF)
                {

                    _encode = System.Text.Encoding.BigEndianUnicode;

                }
                else if (buffer[0] == 0xFF && buffer[1] == 0xFE)
                {

                    // FF FE is also how a UTF-32 little-endian mark begins; such a file is
                    // reported here as UTF-16 little-endian.
                    _encode = System.Text.Encoding.Unicode;

                }
                else
                {

                    _encode = System.Text.Encoding.Default;
                }

            }
            else
            {

                _encode = System.Text.Encoding.Default;
            }

            br.Close();
            fs.Close();

            return _encode;
        }

        /// <summary>
        /// 给定文件路径，转换文件的编码类型，并保存文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="newEncoding">将要转换编码类型</param>
        public static void changeFileCode(string filePath, System.Text.Encoding oldEncoding, System.Text.Encoding newEncoding)
        {
            FileStream oldFs = new FileStream(filePath, FileMode.Open);
            StreamReader sr = new StreamReader(oldFs, oldEncoding);

            // FileMode.Create overwrites any .temp file already beside the target.
            FileStream newFs = new FileStream(filePath + ".temp", FileMode.Create);
            BinaryWriter bw = new BinaryWriter(newFs, newEncoding);

            Char[] charBuffer = new Char[1024];
            int length = sr.Read(charBuffer, 0, charBuffer.Length);
            while (length > 0)
            {
                // Text moves in blocks of up to 1024 chars. GetBytes emits no preamble, so the
                // rewritten file carries no byte order mark whatever newEncoding is.
                Byte[] byteBuffer = newEncoding.GetBytes(charBuffer, 0, length);
                bw.Write(byteBuffer);
                length = sr.Read(charBuffer, 0, charBuffer.Length);
            }
            sr.Close();
            bw.Close();

            oldFs.Close();
            newFs.Close();

            // The original is deleted first because File.Move will not replace an existing target.
            File.Delete(filePath);
            File.Move(filePath + ".temp", filePath);
        }

    }
}
