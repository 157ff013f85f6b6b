namespace TorroRex.Entities.Database
{
    public class OutgoingLogEntry
    {
        public int Id { get; set; }
        public string RequestUrl { get; set; }
        public string Request { get; set; }
        public string ThirdParty { get; set; }
        public string Response { get; set; }
        public bool? IsFail { get; set; }
        public string EndPoint { get; set; }
    }
}
