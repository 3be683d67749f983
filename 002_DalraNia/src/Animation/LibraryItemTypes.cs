/*
 * Kinds of library item that ILibraryItem.Type reports, covering images, text, shapes, media, web
 * embeds, form inputs and linked files. Values count from zero, so inserting a member renumbers
 * all later ones.
 */
namespace DalraNia.Animation
{
	internal enum LibraryItemTypes
	{
		Image,
		Text,
		Line,
		Box,
		RoundBox,
		Circle,
		Triangle,
		Button,
		ToggleButton,
		RightTriangle,
		Star,
		Segment,
		Donut,
		DonutSegment,
		Arrow,
		Plus,
		Diamond,
		RegularShape,
		Tear,
		RegularBorder,
		Drawing,
		YouTube,
		Link,
		Sound,
		HTML,
		Page,
		Vimeo,
		ImageViewer,
		ImageGrid,
		ImageSequence,
		Stamp,
		TextBox,
		InputCheckbox,
		InputOption,
		InputText,
		InputSelect,
		InputPassword,
		InputHidden,
		InputMultilineText,
		CSSFile,
		ScriptFile,
		XMLFile,
		Timeline,
		Video,
		SoundLink
	}
}
