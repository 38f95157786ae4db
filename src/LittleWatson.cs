/*
 * Keeps at most one crash report in isolated storage and uploads it on a later run.
 * ReportException overwrites the file with the version, the caller's text, the exception message,
 * the stack trace and, when a combat skill is active, that skill's script state.
 * CheckForPreviousException reads the file, deletes it and posts its text to an error-reporting
 * service. Every step sits inside catch blocks that do nothing, so neither method raises an
 * exception to its caller.
 */
using System;
using System.IO;
using System.Net;
using System.IO.IsolatedStorage;

namespace InfiniteCave
{
    public class LittleWatson
    {
        /// <summary>
        /// Only this one file is used, so each new report replaces the previous one and only the
        /// latest crash is kept.
        /// </summary>
        private const string filename = "LittleWatson.txt";

        // Generates a report and stores it to the Isolated Storage
        internal static void ReportException(Exception ex, string extra)
        {
            try
            {
                // Get the isolated storage where the file is saved
                using (IsolatedStorageFile store = InfiniteCaveGame.GetIsolatedStorage())
                {
                    // Ensures the file is deleted if a report already exists
                    SafeDeleteFile(store);

                    // The file's lines are, in order: version, extra, message, stack trace and an
                    // optional skill block; the upload sends this text unchanged.
                    using (TextWriter output = new StreamWriter(store.CreateFile(filename)))
                    {
                        output.WriteLine(InfiniteCaveGame.Version);
                        output.WriteLine(extra);
                        output.WriteLine(ex.Message);
                        output.WriteLine(ex.StackTrace);

                        // A null skill skips the block. Otherwise the block is "Skill: " plus the
                        // skill name, then one line per entry of CurrentScript, then
                        // CurrentScriptLine.
                        var skill = CombatEngine.GetSkill();
                        if (skill != null)
                        {
                            string skillScriptString = "Skill: " + skill.BaseSkill.Name + "\n";
                            skill.CurrentScript.ForEach(s => skillScriptString += s + "\n");
                            skillScriptString += skill.CurrentScriptLine;
                            output.WriteLine(skillScriptString);
                        }
                    }
                }
            }
            catch (Exception)
            {
            };
        }


        // Check if there is an exception. Sends a post request with the
        // details to the reporting service
        internal static void CheckForPreviousException()
        {
            try
            {
                // Stays null when no report file exists, and then nothing is sent.
                string contents = null;
                using (IsolatedStorageFile store = InfiniteCaveGame.GetIsolatedStorage())
                {
                    if (store.FileExists(filename))
                    {
                        // Read the contents, and send the report
                        using (TextReader input = new StreamReader(store.OpenFile(filename, FileMode.Open, FileAccess.Read, FileShare.None)))
                        {
                            contents = input.ReadToEnd();
                        }

                        // Consider it handled
                        SafeDeleteFile(store);
                    }

                    // The file has already been deleted at this point, so each report gets one
                    // upload attempt whether or not it succeeds.
                    if (contents != null)
                    {
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri("http://game-service.example/ErrorReporting/submitError.php"));
                        request.Method = "POST";
                        request.BeginGetRequestStream((getRequestStreamResult) =>
                        {
                            try
                            {
                                // The body is the raw report text plus a line ending, with no
                                // encoding or field names added.
                                using (StreamWriter requestWriter = new StreamWriter(request.EndGetRequestStream(getRequestStreamResult)))
                                {
                                    requestWriter.WriteLine(contents);
                                }
                                request.BeginGetResponse((result) =>
                                {
                                    try
                                    {
                                        // Only completion matters; the response is closed unread
                                        // and any error is ignored.
                                        request.EndGetResponse(result).Close();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }, null);
                            }
                            catch (Exception)
                            {
                            }

                        }, null);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes the report file and ignores any exception, for example when the file does not
        /// exist, so callers can use it without checking first.
        /// </summary>
        private static void SafeDeleteFile(IsolatedStorageFile store)
        {
            try
            {
                store.DeleteFile(filename);
            }
            catch (Exception)
            {
            }
        }
    }
}
