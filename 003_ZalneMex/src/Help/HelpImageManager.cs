/*
 * Caches images and sound data loaded from the entry assembly's embedded resources, keyed by
 * resource name. A name that is missing or fails to load is cached as null, so later lookups
 * return null without retrying. Clear disposes and drops only the cached images; sounds stay
 * cached.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using ZalneMex.Render;

namespace ZalneMex.Help {
	class HelpImageManager {
		static Dictionary<string,RenderImage> MyImages=new Dictionary<string,RenderImage>();
		static Dictionary<string,MemoryStream> MySounds=new Dictionary<string,MemoryStream>();

		public static void Clear() {
			foreach(KeyValuePair<string,RenderImage> V in MyImages) {
				if(V.Value!=null) {
					V.Value.Dispose();
				}
			}
			MyImages.Clear();
		}
		public static RenderImage Get(string Filename) {
			if(MyImages.ContainsKey(Filename)) {
				return(MyImages[Filename]);
			} else {
				try {
					Assembly A=null;
					Stream S=null;
					A=Assembly.GetEntryAssembly();
					S=A.GetManifestResourceStream(Filename);
					RenderImage Image=null;
					if(S!=null) {
						Image=new RenderImage(S);
					}
					MyImages.Add(Filename,Image);
					return(Image);
				} catch {
					MyImages.Add(Filename,null);
				}
			}
			return(null);
		}
		public static MemoryStream GetSound(string Filename) {
			if(MySounds.ContainsKey(Filename)) {
				return(MySounds[Filename]);
			} else {
				try {
					Assembly A=null;
					Stream S=null;
					A=Assembly.GetEntryAssembly();
					S=A.GetManifestResourceStream(Filename);
					MemoryStream M=new MemoryStream();
					byte[] Buffer=new byte[1024];
					int T;
					do {
						// Copies the resource in 1024-byte chunks until Read returns 0; for a
						// missing resource S is null, the read throws, and the name is cached as
						// null.
						T=S.Read(Buffer,0,1024);
						M.Write(Buffer,0,T);
					} while(T>0);
					MySounds.Add(Filename,M);
					return(M);
				} catch {
					MySounds.Add(Filename,null);
				}
			}
			return(null);
		}
	}
}
