namespace CommonTool
{
    /// <summary>
    /// One recommended app, as bound to the list and stored in the saved file.
    /// </summary>
    public class RecommendAppInfo
    {        
        public string AppName { get; set; }
        public string AppId;
        public int DisplayNum;

        public string MarketSpaceId;
        public bool IsShow;
    }
}
