namespace MelneTia
{
    // Estado do jogo lido da memoria por um autosplitter externo
    public class AutoSplitterInfo
    {
        public static readonly AutoSplitterInfo Instance = new AutoSplitterInfo();

        public int CurrentWorld;
        public int CurrentStage;
        public int StageLoadeds;
    }
}
