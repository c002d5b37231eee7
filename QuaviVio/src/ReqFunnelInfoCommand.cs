/*
 * A command passing 24 and a sequence number to MMSCommand, with a fixed eight-byte prefix.
 */
namespace QuaviVio
{
    public class ReqFunnelInfoCommand : MMSCommand
    {
        public ReqFunnelInfoCommand(uint seq)
            : base(24, seq)
        {
            prefix = new byte[] {0xF1, 
				0xF0, 0xF0, 0xF0, 
				0x0B, 0x00, 0x04, 0x00};
        }
    }
}
