using System.Buffers;
using System.Diagnostics;

namespace JpegOptimWrapper;

/// <summary>
/// Runs the external jpegoptim executable once per call, piping the JPEG in through stdin and
/// reading the result back from stdout.
/// </summary>
public class JpegOptim
{
    private readonly JpegOptimOptions _options;

    public JpegOptim(JpegOptimOptions? options = null)
    {
        // When a default path is filled in, it is written into the caller's options object, so a
        // shared instance keeps it.
        _options = options ?? new JpegOptimOptions();

        if (string.IsNullOrWhiteSpace(_options.JpegOptimExePath))
        {
            // A relative path resolves against the process's current directory, not the assembly's
            // folder.
            _options.JpegOptimExePath = Path.Combine("jpegoptim", "jpegoptim.exe");
        }

        // Validation happens once, here; later edits to the options object are not rechecked.
        if (!File.Exists(_options.JpegOptimExePath))
            throw new ArgumentException(
                $"JpegOptim '{_options.JpegOptimExePath}' does not exist");

        // The range 1 to 100 is inclusive, so 0 is rejected even though the tool accepts it.
        if (_options.Quality is < 1 or > 100)
            throw new ArgumentException($"JpegOptim Quality must be between 1 and 100");
    }

    /// <summary>
    /// Usage: jpegoptim [options] [files ...]
    ///   --stdin       read FILENAME from stdin (one per line)
    ///   --stdout      write compressed data to stdout (one file only!)
    ///   -v            be verbose, show some information
    ///   --all-progressive / --all-normal
    ///   -m0           disable size limit
    ///   -m1           force file size to 1%
    ///   -mX           force file size to X%, float
    ///   —max=X        sets maximal quality factor (0-100)
    ///   -n            no change, just show would be result
    ///   -t            preserve file timestamp
    ///   -f            force optimization
    ///   -b            preserve old backups of optimized files
    ///   -d“dir”       use “dir” as destination directory
    ///   -s            strip all JPEG markers (smaller files)
    ///   -T0 -T1 -T2   Threshold values (compression “penalties”) 
    ///                 used for deciding if the new file is better than old
    ///                 0=0% 1=0.5% 2=5% are defaults
    /// </summary>
    public async Task<MemoryStream> ProcessAsync(MemoryStream stream)
    {
        // Each argument carries its own surrounding spaces because they are joined with an empty
        // separator.
        var args = new List<string>
        {
            " --stdin ",
            " --stdout ",
            // "-" names stdin as the input file: Debian's jpegoptim 1.4.7 refuses --stdin without one.
            " - ",
            " -v ",
            _options.Progressive ? " --all-progressive " : " --all-normal ",
            $" --max={_options.Quality} "
        };
        
        if (_options.Force)
        {
            args.Add(" -f ");
        }
        
        if (_options.StripAll)
        {
            args.Add(" -s ");
        }
 
        if (_options.Verbose)
        {
            args.Add(" -v ");
        }
        
        var p = new Process();
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.RedirectStandardOutput = true;
        p.StartInfo.FileName = _options.JpegOptimExePath;
        // For example, the defaults give " --stdin  --stdout  -  -v  --all-progressive  --max=75
        // -f  -s ".
        p.StartInfo.Arguments = string.Join("", args);
        p.StartInfo.RedirectStandardInput = true;
        p.StartInfo.CreateNoWindow = true;
        p.Start();

        // ToArray copies the whole buffer whatever the stream's Position is, so the input does not
        // need rewinding.
        var buffer = new ReadOnlyMemory<byte>(stream.ToArray());
        await p.StandardInput.BaseStream.WriteAsync(buffer);
        // Closing stdin marks end of input; the tool only finishes once it sees it.
        p.StandardInput.Close();

        var ms = new MemoryStream();
        // Reads until the tool closes its stdout, which is the compressed image.
        await p.StandardOutput.BaseStream.CopyToAsync(ms);
        p.StandardOutput.Close();
        await p.WaitForExitAsync();
        if (p.ExitCode != 0)
            throw new InvalidOperationException($"JpegOptim exited with code {p.ExitCode}");

        // The returned stream is left positioned at its end, so callers must rewind it before
        // reading.
        return ms;
    }
    
    /// <summary>
    /// Usage: jpegoptim [options] [files ...]
    ///   --stdin       read FILENAME from stdin (one per line)
    ///   --stdout      write compressed data to stdout (one file only!)
    ///   -v            be verbose, show some information
    ///   --all-progressive / --all-normal
    ///   -m0           disable size limit
    ///   -m1           force file size to 1%
    ///   -mX           force file size to X%, float
    ///   —max=X        sets maximal quality factor (0-100)
    ///   -n            no change, just show would be result
    ///   -t            preserve file timestamp
    ///   -f            force optimization
    ///   -b            preserve old backups of optimized files
    ///   -d“dir”       use “dir” as destination directory
    ///   -s            strip all JPEG markers (smaller files)
    ///   -T0 -T1 -T2   Threshold values (compression “penalties”) 
    ///                 used for deciding if the new file is better than old
    ///                 0=0% 1=0.5% 2=5% are defaults
    /// </summary>
    public MemoryStream Process(MemoryStream stream)
    {
        var args = new List<string>
        {
            " --stdin ",
            " --stdout ",
            " - ",
            " -v ",
            _options.Progressive ? " --all-progressive " : " --all-normal ",
            $" --max={_options.Quality} "
        };
        
        if (_options.Force)
        {
            args.Add(" -f ");
        }
        
        if (_options.StripAll)
        {
            args.Add(" -s ");
        }
 
        if (_options.Verbose)
        {
            args.Add(" -v ");
        }
        
        // Same settings as ProcessAsync; the two argument lists must be kept in step.
        var p = new Process
        {
            StartInfo =
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                FileName = _options.JpegOptimExePath,
                Arguments = string.Join("", args),
                RedirectStandardInput = true,
                CreateNoWindow = true
            }
        };

        p.Start();

        // The whole buffer is copied regardless of Position, as in ProcessAsync.
        ReadOnlySpan<byte> buffer = stream.ToArray();
        p.StandardInput.BaseStream.Write(buffer);
        
        p.StandardInput.Close();

        var ms = new MemoryStream();
        // Blocks until the tool closes stdout.
        p.StandardOutput.BaseStream.CopyTo(ms);
        p.StandardOutput.Close();

        return ms;
    }
}
