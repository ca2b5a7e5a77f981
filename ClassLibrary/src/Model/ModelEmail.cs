namespace ClassLibrary.Model
{
    public class ModelEmail
    {
        /// <summary>How many recovery e-mails the server sent.</summary>
        public int enviados { get; set; }
    }
}
