/*
 * Runs external programs synchronously and gathers their result. CreateProcess builds an unstarted
 * Process with both output streams redirected and no window. RunBlockingProcess starts it, reads
 * standard output on the calling thread and standard error through the error event, waits for
 * exit, logs both through Unity and returns a ProcessResult. RunCommandLineBlockingProcess formats
 * its arguments into a fixed template and takes the same path.
 */
using System;
using System.Diagnostics;

namespace GarraRel.Utility
{
    /// <summary>
    /// Read-only outcome of one run. HasError is set by RunBlockingProcess when the run threw or
    /// the exit code was not zero.
    /// </summary>
    public class ProcessResult
    {
        public ProcessResult(int exitCode, string output, string error, bool hasError)
        {
            ExitCode = exitCode;
            Output = output;
            Error = error;

            HasError = hasError;
        }

        public int ExitCode
        {
            get; private set;
        }

        public string Output
        {
            get; private set;
        }

        public string Error
        {
            get; private set;
        }

        public bool HasError
        {
            get; private set;
        }
    }

    public class ProcessUtility
    {
        private const string CommandFile = "";
        private const string CommandArgumentsHeaderFormat = "";

        public static ProcessResult RunBlockingProcess(string fileName, string arguments, string workingDirectoryPath = null)
        {
            var process = CreateProcess(fileName, arguments, workingDirectoryPath);
            return RunBlockingProcess(process);
        }

        /// <summary>
        /// Takes ownership of the Process and disposes it before returning. It must be unstarted,
        /// with both streams redirected and UseShellExecute off, as CreateProcess sets it up.
        /// </summary>
        public static ProcessResult RunBlockingProcess(Process process)
        {
            ProcessResult result = null;

            string std_out = null;
            string std_error = null;
            bool hasError = false;

            try
            {
                UnityEngine.Debug.LogFormat("Starting process: {0} {1}", process.StartInfo.FileName, process.StartInfo.Arguments);

                // The error stream is read as it comes while the output is read here, so neither
                // pipe fills up; WaitForExit also waits for the last error line.
                process.ErrorDataReceived += (sender, e) => { if (e.Data != null) std_error += e.Data + "\r\n"; };
                process.Start();
                process.BeginErrorReadLine();

                string line;
                while ((line = process.StandardOutput.ReadLine()) != null)
                {
                    // Each line gets "\r\n" appended; if the program prints nothing, Output stays
                    // null rather than empty.
                    std_out += line + "\r\n";
                }

                process.WaitForExit();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("Process run error:\n" + ex.ToString());
                hasError = true;
            }
            finally
            {
                // After an exception, ExitCode is reported as -1 without reading the process. For
                // example, exit code 2 with no exception gives ExitCode 2 and HasError true.
                int exitCode = hasError ? -1 : process.ExitCode;
                result = new ProcessResult(exitCode, std_out, std_error, hasError || exitCode != 0);

                UnityEngine.Debug.LogFormat("Process execution completed: {0} {1}\n exit code: {2}\nstd output:\n{3}\nstd error:\n{4}",
                    process.StartInfo.FileName, process.StartInfo.Arguments, result.ExitCode, result.Output, result.Error);
                process.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Inserts the arguments into CommandArgumentsHeaderFormat with string.Format and runs
        /// CommandFile with the result.
        /// </summary>
        public static ProcessResult RunCommandLineBlockingProcess(string commandLineArguments, string workingDirectoryPath = null)
        {
            string containerCommand = string.Format(CommandArgumentsHeaderFormat, commandLineArguments);
            return RunBlockingProcess(CommandFile, containerCommand, workingDirectoryPath);
        }

        public static Process CreateProcess(string fileName, string arguments, string workingDirectoryPath = null)
        {
            Process process = new Process();

            var startInfo = process.StartInfo;

            startInfo.FileName = fileName;
            startInfo.Arguments = arguments;

            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardError = true;
            startInfo.RedirectStandardOutput = true;

            startInfo.CreateNoWindow = true;

            if (!string.IsNullOrEmpty(workingDirectoryPath))
            {
                startInfo.WorkingDirectory = workingDirectoryPath;
            }
            return process;
        }
    }
}
