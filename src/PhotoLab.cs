using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

/// <summary>
/// Off-screen set for the share picture: poses the round's birds and score, renders them through its
/// camera to a PNG in the data folder and shares it. The caller activates it; it hides itself after.
/// </summary>
public class PhotoLab : MonoBehaviour
{
    [SerializeField]
    private Camera camera;
    [SerializeField]
    private RenderTexture photo;
    [SerializeField]
    private Text scoreText;
    [SerializeField]
    private List<SkeletonGraphic> birds;

    /// <summary>
    /// Birds beyond the set's count are left out of the picture.
    /// </summary>
    public void SharePhotoInfinite(int score, string text, List<string> skinNames)
    {
        scoreText.text = score.ToString();
        for (int i = 0; i < birds.Count; i++)
        {
            birds[i].gameObject.SetActive(i < skinNames.Count);
            if (i < skinNames.Count)
            {
                birds[i].Initialize(false);
                birds[i].Skeleton.SetSkin(skinNames[i]);
            }
        }
        StartCoroutine(ShareCoroutine(text));
    }

    private IEnumerator ShareCoroutine(string text)
    {
        camera.targetTexture = photo;
        yield return new WaitForEndOfFrame();

        Texture2D tex = new Texture2D(photo.width, photo.height, TextureFormat.RGB24, false);
        RenderTexture.active = photo;
        camera.Render();
        tex.ReadPixels(new Rect(0, 0, photo.width, photo.height), 0, 0);
        tex.Apply();
        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);
        camera.targetTexture = null;

        string photoPath = Application.persistentDataPath + "/photo.png";
        File.WriteAllBytes(photoPath, bytes);
        new NativeShare().AddFile(photoPath).SetText(text).Share();

        gameObject.SetActive(false);
    }
}
