/*
 * Contract for an item held in a library: it reports its LibraryItemTypes kind, carries a Value
 * and folder, and can be duplicated, disposed and written to XML under a name. Its Allow and Has
 * flags tell callers which operations and features the item supports.
 */
using System;
using System.Drawing;

namespace DalraNia.Animation
{
	internal interface ILibraryItem
	{
		LibraryItemTypes Type { get;}
		/// <summary>
		/// Returns a new ILibraryItem rather than the instance itself.
		/// </summary>
		ILibraryItem Duplicate();
		object Value { get; set; }
		string Folder { get; set; }
		Size DefaultSize { get; }
		void Dispose();
		string SortName { get; }
		bool AllowInTimeline { get; }
		bool AllowReload { get; }
		bool AllowRename { get; }
		bool AllowSave { get; }
		bool AllowInMovie { get; }
		bool AllowConvertToImage { get; }
		bool AllowFlip { get; }
		bool AllowSkew { get; }
		bool ContainsImages { get; }
		bool ContainsImage(string Image);
		bool HasScriptId { get; }
		bool HasVerticalText { get; }
		bool HasWebPage { get; }
		bool HasOuterBorder { get; }
		int RotateDivision { get; }
		string ToXml(string Name);
	}
}
