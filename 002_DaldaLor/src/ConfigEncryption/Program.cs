/*
 * Console entry point that parses name=value arguments and validates them. If validation fails, it
 * prints help and waits for Enter. Otherwise it runs web.config encryption or decryption and
 * prints the outcome.
 */
namespace ConfigEncryption
{
    using DaldaLor.ConfigEncryption.BaseDeployer.Encryption;
    using DaldaLor.ConfigEncryption.General.Helper;
    using System;
    class Program
    {
        static void Main(string[] args)
        {
            EncryptionStartParameters esp = StartParameters.CreateFromArgs<EncryptionStartParameters>(args);
            string helpText = esp.Validate();
            if (!string.IsNullOrEmpty(helpText))
            {
                Console.WriteLine(helpText);
                // Keeps the console open so the help text can be read.
                Console.ReadLine();
                return;
            }

            try
            {
                WebConfigEncryption.Execute(esp);
                Console.WriteLine("succeed");
            }
            catch (Exception exception)
            {
                // Reports only the innermost exception's message.
                Console.WriteLine("error: {0}", exception.GetBaseException().Message);
            }
        }
    }
}
