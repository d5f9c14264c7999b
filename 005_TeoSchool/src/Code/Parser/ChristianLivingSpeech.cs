/*
 * Holds one speech entry for a meeting: its length in minutes, its subject and its material, all
 * settable after construction.
 */
namespace TeoSchool.Code.Parser
{
    public class ChristianLivingSpeech
    {
        public ChristianLivingSpeech(int minutes, string subject, string material)
        {
            Minutes = minutes;
            Subject = subject;
            Material = material;
        }

        public int Minutes { get; set; }
        public string Subject { get; set; }
        public string Material { get; set; }
    }
}
