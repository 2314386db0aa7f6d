/*
 * Rewrites a text file in place according to its command-line arguments. With the copy keyword,
 * each line is duplicated around a separator. With three arguments, every line gets a prefix or
 * suffix, or the first argument is used as a case-insensitive regular expression whose matches are
 * replaced. The whole file is read into memory before it is overwritten as UTF-8, and any failure
 * is printed rather than thrown.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace FindAndReplace
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            // ToUpper makes the keyword case-insensitive; any other two-argument call reaches the
            // argument-count message.
            if (args.Length == 2 && args[0].ToUpper() == "#COPIER#")
            {
                string path = args[1];
                if (!File.Exists(path))
                {
                    Console.WriteLine("Fichier introuvable");
                    return;
                }

                try
                {
                    StringBuilder output = new StringBuilder();
                    using (StreamReader reader = new StreamReader(path, Encoding.UTF8))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            // For example "abc" becomes "abc###abc"; AppendLine ends every line
                            // with Environment.NewLine, so line endings are normalised and a final
                            // newline is always added.
                            output.AppendLine(string.Format("{0}###{0}", line));
                        }
                    }

                    // The writer opens only after the reader is disposed, so the same path is not
                    // held open twice; false truncates the old content.
                    using (StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8))
                    {
                        writer.Write(output.ToString());
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Le processus a échoué: " + ex.Message);
                }
            }
            else if (args.Length == 3)
            {
                string path = args[2];
                if (!File.Exists(path))
                {
                    Console.WriteLine("Fichier introuvable");
                    return;
                }

                try
                {
                    // Because of ToUpper, "#debut#" or "#Fin#" also select the line modes, and
                    // only other values reach the regex branch.
                    string mode = args[0].ToUpper();
                    string text = args[1];
                    StringBuilder output = new StringBuilder();

                    using (StreamReader reader = new StreamReader(path, Encoding.UTF8))
                    {
                        string line;
                        if (mode == "#DEBUT#")
                        {
                            while ((line = reader.ReadLine()) != null)
                            {
                                output.AppendLine(string.Format("{0}{1}", text, line));
                            }
                        }
                        else if (mode == "#FIN#")
                        {
                            while ((line = reader.ReadLine()) != null)
                            {
                                output.AppendLine(string.Format("{0}{1}", line, text));
                            }
                        }
                        else
                        {
                            string content = reader.ReadToEnd();
                            // An invalid pattern throws here and is caught below, leaving the file
                            // unchanged.
                            Regex pattern = new Regex(args[0], RegexOptions.IgnoreCase);
                            // Reading the whole content keeps the original line endings, and the
                            // replacement text may use substitutions such as $1.
                            output.Append(pattern.Replace(content, text));
                        }
                    }

                    using (StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8))
                    {
                        writer.Write(output.ToString());
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Le processus a échoué: " + ex.Message);
                }
            }
            else
            {
                Console.WriteLine("Nombre d'arguments incorrect");
            }
        }
    }
}
