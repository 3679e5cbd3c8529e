// Stand-in for ZXing.Net's Unity luminance source: engine pixel arrays (rows bottom-up) to luminance bytes.
using UnityEngine;

namespace ZXing {
	public class Color32LuminanceSource : BaseLuminanceSource {
		public Color32LuminanceSource(Color32[] pixels, int width, int height) : base(width, height) {
			for (int y = 0; y < height; y++) {
				int src = (height - 1 - y) * width, dst = y * width;
				for (int x = 0; x < width; x++) {
					Color32 c = pixels[src + x];
					luminances[dst + x] = (byte)((c.r + 2 * c.g + c.b) >> 2);
				}
			}
		}

		Color32LuminanceSource(byte[] luminances, int width, int height) : base(luminances, width, height) {}

		protected override LuminanceSource CreateLuminanceSource(byte[] newLuminances, int width, int height) {
			return new Color32LuminanceSource(newLuminances, width, height);
		}
	}
}
