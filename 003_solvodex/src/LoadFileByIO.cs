/*
 * At Start, loads every image in /sdcard/images that matches the listed extensions into textures,
 * then shows the first one both as the cover background and as a sprite on the Image. When no file
 * matches, nothing is assigned.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class LoadFileByIO : MonoBehaviour {
    public Cover cover;
    private List<Texture2D> allTex2d = new List<Texture2D>();
    public Image image;

    private void load() {
        List<string> list = new List<string>();
        // Directory.GetFiles takes one pattern at a time, so the string is split on '|' and each
        // pattern is queried in turn.
        string searchPattern = "*.BMP|*.JPG|*.GIF|*.PNG|*.png";
        char[] separator = new char[] { '|' };
        string[] strArray = searchPattern.Split(separator);
        for (int i = 0; i < strArray.Length; i++) {
            string[] files = Directory.GetFiles("/sdcard/images", strArray[i]);
            for (int j = 0; j < files.Length; j++) {
                list.Add(files[j]);
            }
        }
        for (int k = 0; k < list.Count; k++) {
            // 100x100 is only the starting size; LoadImage resizes the texture to the decoded
            // image.
            Texture2D item = new Texture2D(100, 100);
            item.LoadImage(getImageByte(list[k]));
            this.allTex2d.Add(item);
        }
        Debug.Log("imagesCount" + this.allTex2d.Count);
    }

    private static byte[] getImageByte(string imagePath) {
        FileStream stream = new FileStream(imagePath, FileMode.Open);
        byte[] buffer = new byte[stream.Length];
        stream.Read(buffer, 0, buffer.Length);
        stream.Close();
        return buffer;
    }

    private void Start() {
        Debug.Log("Enter start");
        this.load();
        if (this.allTex2d.Count == 0) {
            return;
        }
        // "First" follows pattern order, then the order GetFiles returns within each pattern.
        this.cover.BGImage = this.allTex2d[0];
        this.image.sprite = Sprite.Create(this.allTex2d[0], new Rect(0f, 0f, this.allTex2d[0].width, this.allTex2d[0].height), new Vector2(0.5f, 0.5f));
    }
}
