using System;

namespace SpectralData
{
    /// <summary>
    /// A change of a SpectraSet that can be undone, run through SpectraSet.Do. A command takes
    /// the state it replaces when Execute runs, so it can be executed again after UnExecute.
    /// </summary>
    public abstract class SpectrumCmd
    {
        public abstract void Execute();

        public abstract void UnExecute();

        /// <summary>
        /// The description shown by the Undo and Redo menu items.
        /// </summary>
        public abstract override string ToString();
    }
}
