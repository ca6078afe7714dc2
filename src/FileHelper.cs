/*
 * Small file-system helpers: writing a string as UTF-8 with a byte order mark through FileWriter,
 * reading a file back as a string or into a reusable byte buffer, getting a file's size, and
 * copying a directory tree recursively. WriteToFile drives FileWriter in the required order
 * Create, Write, Close, and FileWriter owns one FileStream from Create until Close. The read and
 * size helpers catch errors and report them through return values (false, 0 or 0L), except when
 * the string ReadFile is asked to rethrow.
 */
using System;
using System.IO;

public static class FileHelper
{
    public static void WriteToFile(string filePath, string content)
    {
        // Create deletes any existing file and writes the UTF-8 preamble first, so the content
        // follows it.
        FileWriter writer = FileWriter.Create(filePath);
        writer.Write(content);
        writer.Close();
    }

    /// <summary>
    /// Read file as string
    /// </summary>
    /// <param name="filePath">path to file</param>
    /// <returns>file content</returns>
    public static bool ReadFile(string filePath, out string content, bool throwException = false)
    {
        try
        {
            StreamReader reader = new StreamReader(filePath);
            content = reader.ReadToEnd();
            reader.Close();
            return true;
        }
        catch
        {
            content = null;
            if(throwException)
                throw;
        }

        // Reached only when reading failed and throwException is false, with content set to null.
        return false;
    }

    /// <summary>
    /// Read file as byte array, expands content array if needed
    /// </summary>
    /// <param name="filePath">path to file</param>
    /// <param name="content">content array, will be expanded if needed</param>
    /// <returns>size of read data</returns>
    public static int ReadFile(string filePath, ref byte[] content)
    {
        try
        {
            Stream stream = File.OpenRead(filePath);

            int dataLength = (int)stream.Length;

            // A buffer at least as large as the file is reused, so reading a 10-byte file into a
            // 64-byte array leaves bytes past index 9 untouched; callers must rely on the returned
            // count.
            if ((content == null) || (content.Length < dataLength))
            {
                content = new byte[dataLength];
            }

            int readData = stream.Read(content, 0, dataLength);
            stream.Close();

            // A short read becomes an exception so that the catch below reports it as 0, the same
            // as a missing file.
            if (readData != dataLength)
                throw new Exception("unexcpected read data length");

            return readData;
        }
        catch
        {
            // An empty file also returns 0, so 0 does not tell failure apart from emptiness.
            return 0;
        }
    }

    public static long GetFileSize(string filePath)
    {
        try
        {
            FileInfo info = new FileInfo(filePath);

            return info.Length;
        }
        catch
        {
            // A missing file or bad path gives 0, the same as an empty file.
            return 0L;
        }
    }

    public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
    {
        // Copying a directory onto itself is skipped, and the comparison ignores letter case.
        if (source.FullName.ToLower() == target.FullName.ToLower())
        {
            return;
        }

        if (!Directory.Exists(target.FullName))
        {
            Directory.CreateDirectory(target.FullName);
        }

        foreach (FileInfo fi in source.GetFiles())
        {
            // Existing files in the target are overwritten.
            fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
        }

        foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
        {
            // CreateSubdirectory returns the existing directory when it is already there, so
            // repeated copies merge into the target tree.
            DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
            CopyAll(diSourceSubDir, nextTargetSubDir);
        }
    }
}



public class FileWriter
{
    private FileStream m_Stream = null;

    private FileWriter(FileStream stream)
    {
        m_Stream = stream;
    }

    public static FileWriter Create(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        string dir = Path.GetDirectoryName(path);

        // Missing parent directories are created, while a bare file name gives an empty dir and
        // the file lands in the working directory.
        if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        FileStream stream = File.Create(path);
        // The preamble goes first so that later Write calls only append text after it.
        byte[] bom = new System.Text.UTF8Encoding(true).GetPreamble();
        stream.Write(bom, 0, bom.Length);
        return new FileWriter(stream);
    }

    public void Write(string text)
    {
        //UFT-8, after the BOM that Create wrote
        Byte[] info = new System.Text.UTF8Encoding(true).GetBytes(text);
        // GetBytes does not emit the preamble, so repeated Write calls append plain UTF-8 text.
        m_Stream.Write(info, 0, info.Length);
    }

    public void Close()
    {
        m_Stream.Flush();
        m_Stream.Dispose();
        // Close must be the last call, because any later Write or Close meets a null stream.
        m_Stream = null;
    }
} //FileWriter
