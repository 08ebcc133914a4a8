namespace WP7_SwtorServerStatus
{
    /// <summary>
    /// One line of a list: a zone (LineOne only) or a server of a zone.
    /// </summary>
    public class ItemViewModel
    {
        public string LineOne { get; set; }
        public string LineTwo { get; set; }
        public string LineThree { get; set; }
    }
}
