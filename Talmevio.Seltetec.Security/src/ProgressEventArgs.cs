/*
 * Carries progress as a running count against a total. SecurityImportDriver raises it once per
 * processed user, group, right or top-level resource.
 */
using System;

namespace Talmevio.Seltetec.Security {
    public class ProgressEventArgs : EventArgs {
        private int maxCount = 0;
        private int counter = 0;
        public int Count => this.counter;

        public int MaxCount => this.maxCount;

        public ProgressEventArgs(int count, int maxCount) {
            this.maxCount = maxCount;
            this.counter = count;
        }
    }
}
