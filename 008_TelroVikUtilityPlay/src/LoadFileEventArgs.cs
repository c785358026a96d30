/*
 * Carries the decode progress percent that Playback raises through LoadFileEvent for file input.
 */
namespace TelroVik.Utility.Play
{
    public class LoadFileEventArgs : System.EventArgs
    {

        private int percent;

        public LoadFileEventArgs(int percent)
        {
            this.percent = percent;
        }

        public int Percent
        {
            get { return percent; }
        }
    }
}
