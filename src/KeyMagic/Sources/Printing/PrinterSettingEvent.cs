/*
 * The printer setting that a change event concerns.
 */
namespace KeyMagic.Sources.Printing {

	public enum PrinterSettingEvent {
		Undefined,

		Orientation,
		Margin,
		Copies,
		Range,

		Printer,
		Culture,
		Setup
	}
}
