namespace CoolPrintPreview
{
  /// <summary>
  /// Implicit values 0 to 4; ActualSize is the default value.
  /// </summary>
  public enum ZoomMode
  {
    ActualSize,         // Zooms to 100%
    FullPage,           // Zooms to full visible vertical area
    PageWidth,          // Zooms to page width
    TwoPages,           // Zooms to two pages
    Custom,             // Zooms to user defined zoom value
  }  
}
