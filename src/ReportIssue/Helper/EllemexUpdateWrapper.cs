namespace brataza.ReportIssue.Helper
{
    /// <summary>
    /// Keeps the host's update service; no member of it is called.
    /// </summary>
    internal class EllemexUpdateWrapper : IEllemexUpdate
    {
        private readonly object _update;

        public EllemexUpdateWrapper(object update)
        {
            HostObject.CheckInterface(update, "update", "brataza.ReportIssue.IEllemexUpdate");
            _update = update;
        }
    }
}
