namespace NoahDownLoader
{
    /// <summary>
    /// What this installation tells the update service when it asks for new versions.
    /// </summary>
    public class ExecutionEnvironment
    {
        public string ModuleId;
        public string NoahVersion;
    }
}
