/*
 * Starts the Windows Forms app: a true update result ends Main, a failed integrity check shows
 * only an error form, and otherwise an accepted activation dialog supplies the session for the
 * main form.
 */
using System.Collections.Generic;
using System;
using System.Windows.Forms;

internal class WordCounter {
    internal static Dictionary<string, int> Counts;
}

internal static class Program {
    [STAThread]
    private static void Main() {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        if (Dashboard.UpdateChecker.UpdateAndLaunch()) return;
        string error;
        if (!Dashboard.IntegrityChecker.Verify(out error)) {
            Application.Run(Dashboard.ActivationForm.Create(error));
            return;
        }
        using (Dashboard.ActivationForm activation = new Dashboard.ActivationForm()) {
            // Any dialog result other than OK exits without opening the main form.
            if (activation.ShowDialog() != DialogResult.OK) return;
            Application.Run(new Dashboard.MainForm(activation.Session));
        }
    }
}
