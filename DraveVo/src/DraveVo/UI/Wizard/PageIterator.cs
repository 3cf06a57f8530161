/*
 * Walks forward and back through an ordered list of page types and creates a new page on each
 * move, so a page's state is lost when it is left.
 */
using System;
using System.Collections.Generic;

namespace DraveVo.UI.Wizard
{
    public class PageIterator
    {
        private readonly List<Type> pages = new List<Type>();
        /// <summary>
        /// Starts before the first page, so the first call must be Next, which moves to index 0.
        /// </summary>
        private int index = -1;

        public PageIterator()
        {
        }

        public void AddPage<T>() where T : WizardPage
        {
            pages.Add(typeof(T));
        }

        public WizardPage Next()
        {
            ++index;
            return CreatePage();
        }

        public WizardPage Previous()
        {
            --index;
            return CreatePage();
        }

        private WizardPage CreatePage()
        {
            // Needs a parameterless constructor on the page type.
            return Activator.CreateInstance(pages[index]) as WizardPage;
        }

        public bool CanIncrease
        {
            get
            {
                // With two pages, true at index 0 and false at index 1.
                return index < pages.Count - 1;
            }
        }

        public bool CanDecrease
        {
            get
            {
                return index > 0;
            }
        }
    }
}
