/*
 * Holds a URL without downloading anything: isDone always reports false, texture is always null,
 * and Dispose does nothing.
 */
using System;
using GameCore.Network;
using Object = System.Object;

namespace GameCore.Data
{
	public class WWWWrapped : IDisposable
	{
		private string url;

		public WWWWrapped(string url)
		{
			this.url = url;
		}

		public bool isDone
		{
			get
			{
				return false;
			}
		}

		public UnityEngine.Texture2D texture
		{
			get
			{
				return null;
			}
		}

		public void Dispose()
		{
		}
	}
}
