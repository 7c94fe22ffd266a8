namespace GameCore.Data.MapObjects
{
    /// <summary>
    /// Exit gate opened by survivors while the power is on; opened turns true once openProgress
    /// reaches 1.
    /// </summary>
    public class Gate : MapObject
    {
        public Cell<bool> opened = new Cell<bool>();
        public Cell<float> openProgress = new Cell<float>();
        public EmptyStream openStartStream = new EmptyStream();

        public void Init()
        {
            openProgress.ListenUpdates(val =>
            {
                if (val >= 1f)
                {
                    opened.value = true;
                }
            });
        }

        public override float GetState()
        {
            return opened.value ? 1f : openProgress.value;
        }
    }
}
