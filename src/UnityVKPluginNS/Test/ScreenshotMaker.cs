/*
 * Captures what a camera sees as PNG bytes. ScreenCapture renders one frame into an offscreen
 * render texture and reads it back. SaveScreenToFile writes those bytes to a path; if anything
 * throws, it logs the exception and returns false instead of throwing.
 */
using System;
using UnityEngine;
using System.IO;


namespace UnityVKPluginNS.Test {

	public static class ScreenshotMaker {
		public static bool SaveScreenToFile(Camera screenshotCamera, string filePath) {
			var result = true;
				
			try {
				File.WriteAllBytes(filePath, ScreenCapture(screenshotCamera));
			} catch(Exception e) {
				Debug.LogException(e);
				result = false;
			}

			return result;
		}
		
		public static byte[] ScreenCapture(Camera screenshotCamera) {
			var width  = Mathf.RoundToInt(screenshotCamera.pixelWidth);
			var height = Mathf.RoundToInt(screenshotCamera.pixelHeight);
			var rt = new RenderTexture(width, height, 24);
			
			// The camera draws into rt only while targetTexture points at it, and it is reset to
			// null below so the camera renders to the screen again.
			screenshotCamera.targetTexture = rt;
			screenshotCamera.Render();
			
			RenderTexture.active = rt;
			var screenShot = new Texture2D(width, height, TextureFormat.ARGB32, false);
			// ReadPixels copies from RenderTexture.active, so rt has to be made active before this
			// call.
			screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
			RenderTexture.active = null;
			
			screenshotCamera.targetTexture = null;
			GameObject.Destroy(rt);
			
			var data = screenShot.EncodeToPNG();
			GameObject.Destroy(screenShot);
			
			return data;
		}
	}
}
