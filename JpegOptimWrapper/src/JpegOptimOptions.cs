namespace JpegOptimWrapper;

/// <summary>
/// Validated only by the JpegOptim constructor, which may also write JpegOptimExePath back.
/// </summary>
public class JpegOptimOptions
{
    /// <summary>
    /// Path to the executable. Defaults to jpegoptim.exe in a jpegoptim folder under the current directory
    /// </summary>
    public string JpegOptimExePath { get; set; }
    
    /// <summary>
    /// Maximum JPEG quality factor (1-100)
    /// </summary>
    public int Quality { get; set; } = 75;
    
    /// <summary>
    /// Strips all jpeg markers (smaller files)
    /// </summary>
    public bool StripAll { get; set; } = true;
    
    /// <summary>
    /// Convert the images to progressive
    /// </summary>
    public bool Progressive { get; set; } = true;
    
    /// <summary>
    /// FORCE JPEGOPTIM TO ALWAYS PROCESS
    /// </summary>
    public bool Force { get; set; } = true;
    
    /// <summary>
    /// Show extra logging
    /// </summary>
    public bool Verbose { get; set; }
}
