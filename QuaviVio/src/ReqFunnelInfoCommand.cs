namespace QuaviVio
{
    public class ReqFunnelInfoCommand : MMSCommand
    {
        public ReqFunnelInfoCommand(uint seq)
            : base(24, seq)
        {
            byte[] prefix =  {(byte)0xF1, 
				(byte)0xF0, (byte)0xF0, (byte)0xF0, 
				(byte)0x0B, (byte)0x00, (byte)0x04, (byte)0x00};

            this.prefix = prefix;
        }
    }
}
