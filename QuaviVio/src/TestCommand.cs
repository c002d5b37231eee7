namespace QuaviVio
{
    public class TestCommand : MMSCommand
    {
        public TestCommand(uint seq)
            : base(24, seq)
        {
            byte[] prefix =  {(byte)0xF1, 
				(byte)0xF0, (byte)0xF0, (byte)0xF0, 
				(byte)0x0B, (byte)0x00, (byte)0x04, (byte)0x00};

            this.prefix = prefix;
        }
    }
}
