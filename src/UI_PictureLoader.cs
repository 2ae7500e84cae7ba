/*
 * Loads an image into a UI Image from a file path, a Sprite or a Windows open-file dialog, and
 * keeps a JPG encoding of it in data for saving. File loads go through the GetTexture coroutine,
 * which sets the sprite, stores the bytes and raises onLoadEvent. The Sprite overload sets the
 * sprite and bytes at once but does not raise the event. The dialog is opened with a P/Invoke call
 * into comdlg32 using the OpenFileName layout below.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using System.Runtime.InteropServices;

public class PictureLoader : MonoBehaviour {
    public Image image;
    private byte[] _data;
    public delegate void onLoad();
    public event onLoad onLoadEvent;

    public byte[] data {
        get {
            return this._data;
        }
    }

    public string path = string.Empty;

    public bool loadOk {
        get {
            return this._data != null;
        }
    }

    public void clear() {
        image.sprite = null;
        _data = null;
    }

    /// <summary>
    /// Returns without doing anything for an empty or missing path. The image appears later, when
    /// the coroutine finishes.
    /// </summary>
    public void load(string filename) {
        if(filename == string.Empty ||
            !File.Exists(filename)) {
            return;
        }

        StartCoroutine(GetTexture("file://" + filename));
    }

    public void load(Sprite sp) {
        if(sp == null) {
            this.image.sprite = null;
            this._data = null;
        } else {
            this.image.sprite = sp;
            // The bytes come from the sprite's whole texture, not only the sprite's rectangle.
            this._data = sp.texture.EncodeToJPG();
        }
    }

    public void load() {
        OpenFileName ofn = new OpenFileName();

        // structSize tells the dialog the size of the struct, taken from Marshal.SizeOf.
        ofn.structSize = System.Runtime.InteropServices.Marshal.SizeOf(ofn);
        ofn.filter = "Image Files\0*.jpg;*.png;*.bmp\0";
        // Strings of null characters give the dialog room to write the chosen path and title;
        // maxFile and maxFileTitle give their lengths.
        ofn.file = new string(new char[256]);
        ofn.maxFile = ofn.file.Length;
        ofn.fileTitle = new string(new char[64]);
        ofn.maxFileTitle = ofn.fileTitle.Length;

        if(Directory.Exists(path)) {
            ofn.initialDir = path;
        } else {
            ofn.initialDir = UnityEngine.Application.dataPath;
        }

        ofn.title = "选择图片";
        ofn.defExt = "JPG";//显示文件的类型
                           //注意 一下项目不一定要全选 但是0x00000008项不要缺少
        ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200 | 0x00000008;//OFN_EXPLORER|OFN_FILEMUSTEXIST|OFN_PATHMUSTEXIST| OFN_ALLOWMULTISELECT|OFN_NOCHANGEDIR

        if(DllTest.GetOpenFileName(ofn)) {
            // Keeps the chosen file's folder as the next starting folder: C:\pics\a.jpg keeps
            // C:\pics.
            this.path = ofn.file.Substring(0, ofn.file.LastIndexOf('\\'));
            StartCoroutine(GetTexture("file://" + ofn.file));
        }
    }

    public void save(string filename) {
        if(this._data == null) {
            return;
        }

        // OpenOrCreate followed by SetLength(0) empties an existing file, so no old bytes remain
        // past the new data.
        FileStream fs = new FileStream(filename, FileMode.OpenOrCreate);
        fs.SetLength(0);
        BinaryWriter sw = new BinaryWriter(fs);
        sw.Write(this._data);
        sw.Close();
        fs.Close();
        fs.Dispose();
    }

    IEnumerator GetTexture(string url) {
        WWW www = new WWW(url);
        yield return www;
        // On an error nothing changes and onLoadEvent is not raised.
        if(www.isDone && www.error == null) {
            Texture2D img = www.texture;
            image.sprite = Sprite.Create(img, new Rect(0, 0, img.width, img.height), new Vector2(0.5f, 0.5f));
            this._data = img.EncodeToJPG();
            if(this.onLoadEvent != null) {
                this.onLoadEvent();
            }
        }
    }
}

/// <summary>
/// Sequential layout makes the fields marshal in declaration order, matching the native dialog
/// struct.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public class OpenFileName {
    public int structSize;
    public System.IntPtr dlgOwner = System.IntPtr.Zero;
    public System.IntPtr instance = System.IntPtr.Zero;
    public string filter;
    public string customFilter;
    public int maxCustFilter;
    public int filterIndex;
    public string file;
    public int maxFile;
    public string fileTitle;
    public int maxFileTitle;
    public string initialDir;
    public string title;
    public int flags;
    public short fileOffset;
    public short fileExtension;
    public string defExt;
    public System.IntPtr custData = System.IntPtr.Zero;
    public System.IntPtr hook = System.IntPtr.Zero;
    public string templateName;
    public System.IntPtr reservedPtr = System.IntPtr.Zero;
    public int reservedInt;
    public int flagsEx;
}

public class DllTest {
    [DllImport("Comdlg32.dll", EntryPoint = "GetOpenFileName", CharSet = CharSet.Auto, SetLastError = true, ThrowOnUnmappableChar = true)]
    public static extern bool GetOpenFileName([In, Out] OpenFileName ofn);

    public static bool GetOpenFileName1([In, Out] OpenFileName ofn) {
        return GetOpenFileName(ofn);
    }
}
