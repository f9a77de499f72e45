/*
 * Every loaded window instance, grouped by definition, so a kept instance in a given state can be
 * found for reuse.
 */
using System;
using System.Collections.Generic;

namespace DorlaVia.View.Window.DataStructures
{
    public class WindowsStorage
    {
        private readonly Dictionary<WindowDefinition, List<WindowDetail>> _windows = new Dictionary<WindowDefinition, List<WindowDetail>>();

        /// <summary>
        /// The first stored instance of the definition in the given state, or null.
        /// </summary>
        public WindowDetail GetWindowDetail(WindowDefinition windowDefinition, WindowDetail.WindowState state)
        {
            List<WindowDetail> details;
            if (!_windows.TryGetValue(windowDefinition, out details))
                return null;

            for (int i = 0; i < details.Count; i++)
            {
                if (details[i].State == state)
                    return details[i];
            }
            return null;
        }

        public void AddWindowDetail(WindowDetail windowDetail)
        {
            List<WindowDetail> details;
            if (!_windows.TryGetValue(windowDetail.WindowDefinition, out details))
            {
                details = new List<WindowDetail>();
                _windows.Add(windowDetail.WindowDefinition, details);
            }
            if (!details.Contains(windowDetail))
                details.Add(windowDetail);
        }

        public void RemoveWindowDetail(WindowDetail windowDetail)
        {
            List<WindowDetail> details;
            if (windowDetail.WindowDefinition == null || !_windows.TryGetValue(windowDetail.WindowDefinition, out details))
                return;

            details.Remove(windowDetail);
            if (details.Count == 0)
                _windows.Remove(windowDetail.WindowDefinition);
        }

        /// <summary>
        /// Runs the action on a copy of the stored instances, so the action may change the storage.
        /// </summary>
        public void RunOnAllWindowDetails(Action<WindowDetail> action)
        {
            var all = new List<WindowDetail>();
            foreach (var details in _windows.Values)
                all.AddRange(details);

            for (int i = 0; i < all.Count; i++)
                action(all[i]);
        }

        public void Clear()
        {
            _windows.Clear();
        }
    }
}
