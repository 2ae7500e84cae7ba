/*
 * Serializes BinaryData subclasses to and from files, byte arrays and multi-record packages, with
 * each subclass supplying its own Write and Read. The single-record helpers open a stream and let
 * the subclass read or write it. Most of them return null or false on failure instead of throwing.
 * A package holds a "[BDPG]" marker, an Int32 count and the records back to back. A BinaryFileDict
 * file holds a count and a list of file names, each read from the same folder as the list file.
 * Records carry no length of their own, so each Read must consume exactly the bytes its Write
 * produced.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public abstract class BinaryData {
    /// <summary>
    /// Writes this record's fields in the order its Read expects; the package helpers concatenate
    /// records, so any mismatch shifts every later record.
    /// </summary>
    public abstract void Write(BinaryWriter bw);
    /// <summary>
    /// Callers differ in which object they keep: readData(filename), readBinaryData and loadDataPkg
    /// use the returned object, while readData(name, data), loadDatas and loadDataNames keep the
    /// instance Read was called on, so an implementation should fill this and return it.
    /// </summary>
    public abstract BinaryData Read(BinaryReader br);
    /// <summary>
    /// Label placed in readData(name, data)'s error log to identify the record type.
    /// </summary>
    public abstract string readTag {get;}
    /// <summary>
    /// Overwrites filename with this record; FileMode.Create truncates an existing file, and any
    /// exception while opening or writing yields false.
    /// </summary>
    public bool writeData(string filename)
    {
        try
        {
            FileStream fs = new FileStream(filename, FileMode.Create);
            fs.SetLength(0);
            BinaryWriter bw = new BinaryWriter(fs);
            this.Write(bw);
            bw.Close();
            fs.Close();
            fs.Dispose();
        }
        catch
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Reads one record, then a trailing length-prefixed string as timeCode if bytes remain;
    /// timeCode stays "0" when nothing follows or reading fails, and null is returned on any
    /// exception or when Read's result is not a T.
    /// </summary>
    public static T readData<T>(string filename, out string timeCode) where T : BinaryData ,new(){
        timeCode = "0";
        try{
            FileStream fs = File.OpenRead(filename);
            if(fs == null) return null;
            BinaryReader br = new BinaryReader(fs);
            T an = new T().Read(br) as T;
            if (br.BaseStream.Position < br.BaseStream.Length)
                timeCode = br.ReadString();
            br.Close();
            fs.Dispose();
            return an;
        }catch{
            return null;
        }
    }

    /// <summary>
    /// 读取二进制数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="filename"></param>
    /// <returns></returns>
    public static T readData<T>(string filename) where T : BinaryData, new()
    {
        try
        {
            // A missing file returns null before any stream is opened; other failures are caught
            // below.
            if (!File.Exists(filename)) return null;
            FileStream fs = new FileStream(filename, FileMode.Open);
            if (fs == null) return null;
            BinaryReader br = new BinaryReader(fs);

            T an = new T().Read(br) as T;
            br.Close();
            fs.Dispose();
            return an;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// 读取二进制数据
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public static byte[] readDataWithBinary(string filename)
    {
        try
        {
            // Returns the whole file as a byte array, or null on any exception such as a missing
            // file.
            FileStream fs = File.OpenRead(filename);
            if (fs == null) return null;
            byte[] data = new byte[fs.Length];
            fs.Read(data, 0, data.Length);
            fs.Close();
            return data;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// 生成二进制数据
    /// </summary>
    /// <returns></returns>
    public byte[] buildBinaryData()
    {
        byte[] data = null;
        try
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            this.Write(bw);
            // Flush pushes bytes still buffered in the writer into the MemoryStream before ToArray
            // copies its contents.
            bw.Flush();
            data = ms.ToArray();
            bw.Close();
            ms.Dispose();
        }
        catch
        {
            return null;
        }
        return data;
    }

    /// <summary>
    /// 从二进制数据获取数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="data"></param>
    /// <returns></returns>
    public static T readBinaryData<T>(byte[] data) where T : BinaryData , new() {
        try
        {
            // Parses one record from an in-memory array; any exception, including one from a null
            // array, is swallowed and null is returned.
            BinaryReader br = new BinaryReader(new MemoryStream(data));
            T d;
            var obj = (new T()).Read(br) as T;
            d = obj;
            br.Close();
            return d;
        }
        catch (Exception)
        {
        }
        return null;
    }

    /// <summary>
    /// 从二进制数据获取数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="data"></param>
    /// <returns></returns>
    public static T readBinaryData<T>(byte[] data, out string timeCode) where T : BinaryData, new(){
        timeCode = "0";
        try
        {
            BinaryReader br = new BinaryReader(new MemoryStream(data));
            T d;
            var obj = (new T()).Read(br) as T;
            d = obj;      
            // Same trailing time-code rule as the file overload: read only when bytes remain after
            // the record, otherwise "0".
            if (br.BaseStream.Position < br.BaseStream.Length)
                timeCode = br.ReadString();      
            br.Close();
            return d;
        }
        catch (Exception)
        {
        }
        return null;
    }

    /// <summary>
    /// 从二进制数据类获取数据
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static T readData<T>(string name, byte[] data) where T : BinaryData, new()
    {
        // The reader is created before the try, so only failures inside Read are logged and turned
        // into null.
        BinaryReader br = new BinaryReader(new MemoryStream(data));
        T d = new T();
        try
        {
            d.Read(br);
        }
        catch (Exception e)
        {
            // name and readTag identify which dictionary entry and record type failed; the partly
            // read object is discarded.
            Debug.LogError(("读取失败! :" + name + "[" + d.readTag + "]" + e));
            br.Close();
            return null;
        }
        br.Close();
        return d;
    }

    /// <summary>
    /// 保存数据包
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="filename"></param>
    /// <param name="datas"></param>
    /// <returns></returns>
    public static int saveDataPkg<T>(string filename, IEnumerable<T> datas) where T:BinaryData,new()
    {
        // datas is enumerated twice, once to count and once to write, so it must yield the same
        // items both times or the stored count will not match the records.
        int count = datas.Count();
        FileStream fs = new FileStream(filename, FileMode.Create);
        fs.SetLength(0);
        BinaryWriter bw = new BinaryWriter(fs);
        // BinaryWriter stores the marker with a one-byte length prefix plus six characters, 7
        // bytes, followed by the 4-byte count, so the first record starts at offset 11.
        bw.Write("[BDPG]");
        bw.Write(count);
        foreach (var v in datas) {
            v.Write(bw);
        }
        bw.Close();
        fs.Close();
        fs.Dispose();
        return count;
    }

    /// <summary>
    /// 加载二进制数据包
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="filename"></param>
    /// <returns></returns>
    public static List<T> loadDataPkg<T>(string filename) where T : BinaryData, new()
    {
        List<T> r = new List<T>();
        byte[] data = Func.readBytes(filename);
        if (data == null) return r;
        BinaryReader br = new BinaryReader(new MemoryStream(data));
        // A file without the leading marker yields an empty list, the same as an unreadable file.
        if (br.ReadString() != "[BDPG]") return r;
        int count = br.ReadInt32();
        // Records are read back to back; an exception or a Read result that is not a T reaches the
        // caller, since this method has no catch.
        for (int i = 0; i < count; i++)
            r.Add((T)new T().Read(br));
        br.Close();
        return r;
    }

    /// <summary>
    /// 保存数据名称字典
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="nameList"></param>
    /// <returns></returns>
    public static int saveDataNameDict(string filename, IEnumerable<string> nameList)
    {
        // Only the names are written; the files they refer to must sit in the same folder as
        // filename for BinaryFileDict.Read to find them.
        return BinaryFileDict.Write(filename, nameList);
    }

    /// <summary>
    /// 加载名称字典对应的数据
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="filename"></param>
    /// <returns></returns>
    public static List<T> loadDataByNameDict<T>(string filename) where T : BinaryData, new()
    {
        // Entries that fail to parse are logged by readData and left out, so the result can be
        // shorter than the dictionary.
        Dictionary<string, byte[]> dict = BinaryFileDict.Read(filename);
        List<T> r = new List<T>();
        foreach (var v in dict) {
            T item = readData<T>(v.Key, v.Value);
            if (item != null) r.Add(item);
        }
        return r;
    }

    /// <summary>
    /// 读取名称对应的数据包并保存数据包
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="dictFilename"></param>
    /// <param name="pkgFilename"></param>
    /// <returns></returns>
    public static List<T> loadDataByNameDictAndSavePkg<T>(string dictFilename, string pkgFilename) where T : BinaryData, new()
    {
        Dictionary<string, byte[]> dict = BinaryFileDict.Read(dictFilename);
        List<T> r = new List<T>();
        int count = dict.Count();
        FileStream fs = new FileStream(pkgFilename, FileMode.Create);
        fs.SetLength(0);
        BinaryWriter bw = new BinaryWriter(fs);

        bw.Write("[BDPG]");
        // The count covers every dictionary entry, including ones that fail to parse below, so the
        // package can hold more records than the returned list.
        bw.Write(count);
        foreach (var v in dict)
        {
            T item = readData<T>(v.Key, v.Value);
            if (item != null) r.Add(item);
            // Write(byte[]) stores the raw file bytes with no length prefix, so loadDataPkg can
            // read the package back only when each file holds exactly one record.
            bw.Write(v.Value);
        }
        bw.Close();
        fs.Close();
        fs.Dispose();
        return r;
    }

    /// <summary>
    /// 加载数据集
    /// </summary>
    /// <param name="path"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static List<T> loadDatas<T>(string path, string extensionName) where T : BinaryData, new()
    {
        List<T> r = new List<T>();

        if (!Directory.Exists(path)) return r;
        DirectoryInfo directory = new DirectoryInfo(path);

        // GetFiles lists only the top level of path, and Extension includes the leading dot and is
        // compared case-sensitively, so extensionName must look like ".dat" and match the files'
        // case.
        foreach (System.IO.FileInfo fileInfo in directory.GetFiles())
            if (fileInfo.Extension == extensionName)
            {
                FileStream fs = fileInfo.OpenRead();
                BinaryReader br = new BinaryReader(fs);
                T _obj = new T();
                try
                {
                    // A file whose Read throws is closed and skipped without a log; the instance
                    // itself, not Read's return value, is added.
                    _obj.Read(br);
                }
                catch (Exception)
                {
                    br.Close();
                    fs.Close();
                    fs.Dispose();
                    continue;
                }
                r.Add(_obj);
                br.Close();
                fs.Close();
                fs.Dispose();
            }

        return r;
    }

    /// <summary>
    /// 加载数据集名称
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="path"></param>
    /// <returns></returns>
    public static List<string> loadDataNames<T>(string path, string extensionName) where T : BinaryData, new()
    {
        List<string> r = new List<string>();

        if (!Directory.Exists(path)) return r;
        DirectoryInfo directory = new DirectoryInfo(path);

        foreach (FileInfo fileInfo in directory.GetFiles())
            if (fileInfo.Extension == extensionName)
            {
                FileStream fs = fileInfo.OpenRead();
                BinaryReader br = new BinaryReader(fs);
                T _obj = new T();

                try
                {
                    _obj.Read(br);
                }
                catch (Exception e)
                {
                    // Unlike loadDatas, a failed file is logged as a warning with its full path
                    // before being skipped.
                    Debug.LogWarning("Load Data Failed! :" + fileInfo.FullName + " //" + e);
                    br.Close();
                    fs.Close();
                    fs.Dispose();
                    continue;
                }
                // The parsed object only proves the file loads; the file name, extension included,
                // is what gets returned.
                r.Add(fileInfo.Name);
                br.Close();
                fs.Close();
                fs.Dispose();
            }

        return r;
    }
}

/// <summary>
/// Reads and writes a name list: an Int32 count followed by length-prefixed strings, each naming a
/// data file stored beside the list file.
/// </summary>
public static class BinaryFileDict
{
    /// <summary>
    /// 写入数据
    /// </summary>
    /// <param name="filename"></param>
    /// <param name="nameList"></param>
    /// <returns></returns>
    public static int Write(string filename, IEnumerable<string> nameList)
    {
        FileStream fs = new FileStream(filename, FileMode.Create);
        if (fs == null) return -1;
        fs.SetLength(0);
        BinaryWriter bw = new BinaryWriter(fs);
        // nameList is enumerated twice, for the count and for the names, so it must yield the same
        // sequence both times.
        int count = nameList.Count();
        bw.Write(count);
        foreach (var v in nameList)
            bw.Write(v);
        bw.Close();
        fs.Close();
        fs.Dispose();
        return count;
    }

    /// <summary>
    /// 读取数据
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public static Dictionary<string, byte[]> Read(string filename) {
        Dictionary<string, byte[]> r = new Dictionary<string, byte[]>();

        byte[] data = Func.readBytes(filename);
        if (data == null) return r;

        BinaryReader br = new BinaryReader(new MemoryStream(data));

        // Keeps everything up to and including the last '/', e.g. "Data/list.dict" gives "Data/",
        // so entry "a.bin" loads from "Data/a.bin"; with no '/' the index is -1+1=0, dir is empty
        // and names resolve against the working directory.
        string dir = filename.Substring(0, filename.LastIndexOf('/') + 1);
        
        int count = br.ReadInt32();
        for (int i = 0; i < count; i++) {
            string name = br.ReadString();
            // A repeated name overwrites the earlier entry, so the dictionary can end up with
            // fewer entries than count.
            r[name] = Func.readBytes(dir + name);
        }

        br.Close();
        br = null;

        return r;
    }
}
