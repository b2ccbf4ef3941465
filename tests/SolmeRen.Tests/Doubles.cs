using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.Mvvm;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolmeRen.Tests
{
    /// <summary>The folder dialog as the window registers it: answers the folder the test chose.</summary>
    internal class FolderDialogDouble : IFolderBrowserDialogService
    {
        public string ResultPath { get; set; }

        public bool ShowDialog()
        {
            // A null path acts as a cancelled dialog.
            return ResultPath != null;
        }
    }

    internal class OpenFileDialogDouble : IOpenFileDialogService
    {
        public string[] Chosen = new string[0];

        public string Filter { get; set; }

        public IEnumerable<IFileInfo> Files
        {
            // Lazy, and blind to Filter: each enumeration wraps the current Chosen afresh,
            // unfiltered.
            get { return Chosen.Select(x => (IFileInfo)new FileInfoDouble(x)); }
        }

        public bool ShowDialog()
        {
            // An empty Chosen acts as a cancelled dialog.
            return Chosen.Length > 0;
        }

        private class FileInfoDouble : IFileInfo
        {
            private readonly string _name;

            public FileInfoDouble(string name)
            {
                _name = name;
            }

            public string GetFullName()
            {
                return _name;
            }
        }
    }

    /// <summary>The message dialog ("m"): keeps each message and answers the cancel command.</summary>
    internal class MessageDialogDouble : IDialogService
    {
        public readonly List<string> Messages = new List<string>();

        public UICommand ShowDialog(IEnumerable<UICommand> dialogCommands, string title, object viewModel)
        {
            // Throws InvalidCastException for any other view model.
            Messages.Add(((ViewModel.BnMessageViewModel)viewModel).msg);
            // Throws InvalidOperationException when no command is the cancel one.
            return dialogCommands.First(x => x.IsCancel);
        }
    }

    internal static class TestFolder
    {
        /// <summary>A fresh folder under TEMP for one test.</summary>
        public static string Create()
        {
            // The "N" format gives 32 hex digits with no dashes, so each call gets its own folder.
            // Nothing deletes it afterwards.
            var dir = Path.Combine(Path.GetTempPath(), "solmeren-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
