/*
 * Plain holder for texture data: either a pixel array with its size, file index and rotation, or
 * the raw file bytes with a name or index. Each constructor fills a different subset of the
 * fields.
 */
using UnityEngine;
using System;
using MiniJSON;
public class Tex
{
    public UnityEngine.Color[] texPix;
    public int height;
    public int width;
    public int fileindex;
    public int rot;
    public byte[] FileByte;
    public string FileName;

    public Tex(byte[] bytes,string filename)
    {
        this.FileByte = bytes;
        this.FileName = filename;
    }
    public Tex(Color[] c, int h, int w, int index, int r)
    {
        this.texPix = c;
        this.height = h;
        this.width = w;
        this.fileindex = index;
        this.rot = r;
    }
    public Tex(byte[] Byte, int index)
    {
        this.fileindex = index;
        this.FileByte = Byte;
    }
    /// <summary>
    /// Unlike the five-argument constructor, this one takes the index before the height and width.
    /// </summary>
    public Tex(Color[] c, int index, int h, int w)
    {
        this.texPix = c;
        this.fileindex=index;
        this.height = h;
        this.width=w;
    }

    public Tex()
    {
        this.texPix = null;
        this.FileByte = null;
        this.rot = 0;
    }

}
