/*
 * Provides coroutine helpers: one saves a screenshot after a delay, and the other loads a saved
 * image from persistentDataPath into an NGUI UITexture.
 */
using UnityEngine;
using System.Collections;

namespace ValroVio {
    public class ScreenshotTools : MonoBehaviour {

        public static IEnumerator TakeScreenshot(string name, float delay) {
            yield return new WaitForSeconds(delay);

            string rootPath = string.Empty;

            Application.CaptureScreenshot(rootPath + name);
        }

        public static IEnumerator LoadScreenshot(string name, UITexture screenshot) {
            string filePath = Application.persistentDataPath + "/" + name;
            Debug.Log(filePath);
            // A missing file leaves the UITexture untouched.
            if (System.IO.File.Exists(filePath)) {
                WWW screenshotResource = new WWW("file://" + filePath);

                yield return screenshotResource;

                // A new texture is created for each load; it is sized to the current screen before
                // the image is written into it.
                screenshot.mainTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
                screenshot.mainTexture.anisoLevel = 2;
                screenshotResource.LoadImageIntoTexture((Texture2D)screenshot.mainTexture);
                // The scale is set to one only after a successful load, which shows the texture.
                screenshot.transform.localScale = Vector3.one;
            }
        }
    }
}
