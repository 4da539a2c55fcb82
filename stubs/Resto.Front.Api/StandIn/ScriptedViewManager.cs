// Stand-in of the point-of-sale host: the cashier's dialogs, answered from a script the caller fills.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.StandIn
{
    /// <summary>
    /// Answers each dialog with the next queued answer of its kind and records what was shown. With no
    /// answer queued: a keyboard is dismissed (null), a chooser is closed (default), a yes/no says no.
    /// </summary>
    public sealed class ScriptedViewManager : IViewManager
    {
        private readonly object gate = new object();
        private readonly Queue<InputDialogResult> keyboard = new Queue<InputDialogResult>();
        private readonly Queue<(int? Index, string Label)> chooser = new Queue<(int? Index, string Label)>();
        private readonly Queue<bool> yesNo = new Queue<bool>();
        private readonly List<string> errorPopups = new List<string>();
        private readonly List<(string Title, string Message)> closePopups = new List<(string Title, string Message)>();
        private readonly List<(string Title, string Message)> yesNoQuestions = new List<(string Title, string Message)>();
        private readonly List<string> progressMessages = new List<string>();
        private readonly List<string> chooserTitles = new List<string>();
        private readonly List<string> keyboardTitles = new List<string>();

        #region The script
        /// <summary>The next keyboard types this text; null dismisses it.</summary>
        public void AnswerKeyboard(string text) => Enqueue(keyboard, text == null ? null : new StringInputDialogResult(text));
        /// <summary>The next keyboard reads this barcode.</summary>
        public void AnswerBarcode(string barcode) => Enqueue(keyboard, new BarcodeInputDialogResult(barcode));
        /// <summary>The next keyboard reads a card with this track 2.</summary>
        public void AnswerCard(string track2) => Enqueue(keyboard, new CardInputDialogResult(track2));
        /// <summary>The next chooser picks the item at this index.</summary>
        public void AnswerChooser(int index) => Enqueue(chooser, (index, null));
        /// <summary>The next chooser picks the item shown with this text.</summary>
        public void AnswerChooser(string label) => Enqueue(chooser, (null, label));
        /// <summary>The next chooser is closed without a pick.</summary>
        public void AnswerChooserClose() => Enqueue(chooser, (null, null));
        public void AnswerYesNo(bool yes) => Enqueue(yesNo, yes);
        #endregion

        #region What was shown
        public IReadOnlyList<string> ErrorPopups => Read(errorPopups);
        public IReadOnlyList<(string Title, string Message)> ClosePopups => Read(closePopups);
        public IReadOnlyList<(string Title, string Message)> YesNoQuestions => Read(yesNoQuestions);
        public IReadOnlyList<string> ProgressMessages => Read(progressMessages);
        public IReadOnlyList<string> ChooserTitles => Read(chooserTitles);
        public IReadOnlyList<string> KeyboardTitles => Read(keyboardTitles);
        #endregion

        public void ShowErrorPopup(string message) => Record(errorPopups, message);
        public void ShowClosePopup(string title, string message) => Record(closePopups, (title, message));
        public void ChangeProgressBarMessage(string message) => Record(progressMessages, message);

        public bool ShowYesNoPopup(string title, string message)
        {
            lock (gate)
            {
                yesNoQuestions.Add((title, message));
                return yesNo.Count > 0 && yesNo.Dequeue();
            }
        }

        public T ShowChooserPopup<T>(string title, IReadOnlyList<T> items, Func<T, string> textSelector, T selectedItem, ButtonWidth buttonWidth)
        {
            lock (gate)
            {
                chooserTitles.Add(title);
                if (chooser.Count == 0) return default;
                var (index, label) = chooser.Dequeue();
                if (index != null) return items[index.Value];
                if (label == null) return default;
                var matches = items.Where(item => textSelector(item) == label).ToList();
                if (matches.Count == 0)
                    throw new InvalidOperationException($"The chooser '{title}' shows no item '{label}'.");
                return matches[0];
            }
        }

        public string ShowKeyboard(string title, string initialText = "", bool isMultiline = false, int maxLength = int.MaxValue,
            bool capitalize = false, bool onlyDigits = false)
        {
            switch (NextKeyboard(title, maxLength))
            {
                case StringInputDialogResult text: return text.Result;
                case BarcodeInputDialogResult barcode: return barcode.Barcode;
                case CardInputDialogResult card: return card.Track2;
                default: return null;
            }
        }

        public InputDialogResult ShowExtendedKeyboardDialog(string title, string initialText, bool isMultiline, int maxLength,
            bool capitalize, bool onlyDigits, bool enableCardSlider, bool enableBarcode)
        {
            var answer = NextKeyboard(title, maxLength);
            if (answer is CardInputDialogResult && !enableCardSlider || answer is BarcodeInputDialogResult && !enableBarcode)
                throw new InvalidOperationException($"The dialog '{title}' does not read a {answer.GetType().Name}.");
            return answer;
        }

        /// <summary>Typed text longer than the dialog allows is cut, as the keyboard takes no more.</summary>
        private InputDialogResult NextKeyboard(string title, int maxLength)
        {
            lock (gate)
            {
                keyboardTitles.Add(title);
                var answer = keyboard.Count > 0 ? keyboard.Dequeue() : null;
                if (answer is StringInputDialogResult text && text.Result.Length > maxLength)
                    answer = new StringInputDialogResult(text.Result.Substring(0, maxLength));
                return answer;
            }
        }

        private void Enqueue<T>(Queue<T> queue, T answer)
        {
            lock (gate) queue.Enqueue(answer);
        }

        private void Record<T>(List<T> list, T entry)
        {
            lock (gate) list.Add(entry);
        }

        private IReadOnlyList<T> Read<T>(List<T> list)
        {
            lock (gate) return list.ToList();
        }
    }
}
