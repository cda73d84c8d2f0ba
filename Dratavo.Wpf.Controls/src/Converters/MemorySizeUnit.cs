namespace Dratavo.Wpf.Controls.Converters {
	/// <summary>Units of <see cref="MemorySizeConverter"/>: each is 1024 times the one before; the name is printed after the number.</summary>
	public enum MemorySizeUnit {
		Bytes = 1,
		KiloBytes,
		MegaBytes,
		GigaBytes,
		TeraBytes
	}
}
