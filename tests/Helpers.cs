using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

// Forms, the clipboard and the static state of the libraries are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Helpers
{
    public static string Decode(System.Drawing.Bitmap bmp)
    {
        ZXing.BarcodeReader reader = new ZXing.BarcodeReader();
        reader.Options.TryHarder = true;
        ZXing.Result result = reader.Decode(bmp);
        return result == null ? null : result.Text;
    }

    /// <summary>
    /// An enciphered configuration piece, made with the project's placeholder key.
    /// </summary>
    public static string Encipher(string plain)
    {
        string crypted = Pribevio.BarcodeGenerator.CiBarcodeTextSpec.CryptSimple(plain, Pribevio.BarcodeGenerator.CiBarcodeTextSpec.scrypt);
        byte[] bytes = new byte[crypted.Length];
        for (int i = 0; i < crypted.Length; i++)
            bytes[i] = (byte)crypted[i];
        string payload = Convert.ToBase64String(bytes);
        char b = (char)Pribevio.BarcodeGenerator.CiBarcodeTextSpec.Base64Checkdigit(payload, 20);
        char a = (char)Pribevio.BarcodeGenerator.CiBarcodeTextSpec.Base64Checkdigit(b + payload, 15);
        return "yQx" + a + b + payload;
    }

    public static string TempDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "bfd-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// Runs action, closing every modal window that it opens (a file dialog, a message box) and
    /// giving back their titles.
    /// </summary>
    public static List<string> CloseDialogs(Action action)
    {
        List<string> titles = new List<string>();
        HashSet<Form> before = new HashSet<Form>();
        foreach (Form f in Application.OpenForms)
            before.Add(f);
        using (Timer timer = new Timer() { Interval = 300 })
        {
            timer.Tick += delegate {
                foreach (Form f in new List<Form>(OpenForms()))
                {
                    if (!before.Contains(f) && f.Visible)
                    {
                        titles.Add(f.Text);
                        f.DialogResult = DialogResult.Cancel;
                        f.Close();
                    }
                }
            };
            timer.Start();
            action();
        }
        return titles;
    }

    static IEnumerable<Form> OpenForms()
    {
        foreach (Form f in Application.OpenForms)
            yield return f;
    }
}
