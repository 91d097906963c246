/*
 * Event data pairing a PresentationChangeAction with the Presentation it concerns; both are set
 * once in the constructor.
 */
using System;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationChangeEventArgs : EventArgs
    {
        public PresentationChangeEventArgs(PresentationChangeAction action, Presentation presentation)
        {
            Action = action;
            Presentation = presentation;
        }

        public PresentationChangeAction Action { get; private set; }
        public Presentation Presentation { get; private set; }
    }
}
