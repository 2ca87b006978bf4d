/*
 * Event data carrying one path, fixed at construction and read-only afterwards.
 */
using System;

namespace Midafen.Tmd {
	public class PathEventArgs : EventArgs {
		private string path;

		public PathEventArgs(string path) {
			this.path = path;
		}

		public string Path {
			get { return this.path; }
		}
	}
}
