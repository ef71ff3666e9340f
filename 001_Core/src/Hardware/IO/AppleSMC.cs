using System.Linq;
using System.Threading;

namespace Core.Hardware.IO
{
    /// <summary>
    /// Talks to the Apple SMC through the I/O ports at 0x300 and 0x304 using the key read and write
    /// protocol.
    /// </summary>
    public class AppleSMC
    {
        private Port port = new Port();

        /* data port used for xmit APPLESMC r/w cmds */

        /* command port used for communicating with APPLESMC */

        private int APPLESMC_DATA_PORT = 0x300;		/* r/w data port */
        private int APPLESMC_CMD_PORT = 0x304;		/* command port */

        private int APPLESMC_READ_CMD = 0x10;		/* enx readbyte cmd to CMD_PORT */
        private int APPLESMC_WRITE_CMD = 0x11;	 	/* enx writebyte cmd to CMD_PORT*/

        private int APPLESMC_STATUS_MASK = 0x0f; 	/* result status bits */
        private int APPLESMC_MIN_WAIT = 0x0040; 	/* status delay loop */
        private int APPLESMC_MAX_WAIT = 0x0100; 	/* status delay loop */

        private int APPLESMC_GET_KEY_BY_INDEX_CMD = 0x12;   /* Command key to get keyinfo by index */
        private int APPLESMC_GET_KEY_TYPE_CMD = 0x13;  	/* Command key to get the keytype */

        /// <summary>
        /// Each row is a four-character SMC key; the row index is the fan number, so only fans 0 to
        /// 3 are addressable.
        /// </summary>
        private int[,] FAN_READ_KEY = new int[,]{{'F','0','A','c'},
                                   {'F','1','A','c'},
                                   {'F','2','A','c'},
				                              {'F','3','A','c'}};
        //fan speed control key
        private int[,] FAN_WRITE_KEY = new int[,]{{'F','0','M','n'},
                                   {'F','1','M','n'},
                                   {'F','2','M','n'},
                                   {'F','3','M','n'}};
        //show fan num control key
        private int[,] FAN_NUM = new int[,]{{'F','N','u','m'} 
                                };

        /*
         * send_command - Send a command to the AppleSMC.
         */
        private bool send_command(int value)
        {
            /* addl. status polls are urged by ACPI spec */

            for (int i = APPLESMC_MIN_WAIT; i < APPLESMC_MAX_WAIT; i <<= 1)
            {
                // The command is rewritten on each try; the waits double 64, 128 ms before i
                // reaches 256, so there are at most two tries.
                port.Output(APPLESMC_CMD_PORT, value);

                Thread.Sleep(i);

                // Success is only when the low status bits read exactly 0x0c.
                if ((port.Imput(APPLESMC_CMD_PORT) & APPLESMC_STATUS_MASK) == 0x0c)
                {
                    return true;
                }
            }

            return false;
        }

        /*
         * applesmc_read_key - get data from applesmc
         *
         * Arguments: 
         * fanNumber     - 0|1|2|3  represent fan0|fan1|fan2|fan3
         * key           - key table to read from
         * len           - data length
         * rpmFan        - one buffer for result
         */
        private bool applesmc_read_key(int fanNumber, ref int[,] key, int len, ref float[] rpmFan)
        {
            // A failed read command returns true with the buffer left untouched, so callers see
            // zeros.
            if (!send_command(APPLESMC_READ_CMD))
            {
                return true;
            }

            // The four key bytes are sent one by one, waiting for status 0x04 after each.
            for (int i = 0; i < 4; i++)
            {
                port.Output(APPLESMC_DATA_PORT, key[fanNumber, i]);

                if (!wait_status(0x04))
                    return false;
            }
            port.Output(APPLESMC_DATA_PORT, len);

            // Each data byte waits for status 0x05 before it is read.
            for (int i = 0; i < len; i++)
            {
                if (!wait_status(0x05))
                {
                    return false;
                }
                rpmFan[i] = port.Imput(APPLESMC_DATA_PORT);
            }

            return true;
        }

        public float applesmc_show_fan_speed(int fanNumber)
        {
            float[] fan_speed = new float[2];
            applesmc_read_key(fanNumber, ref FAN_READ_KEY, 2, ref fan_speed);

            // The two bytes form a big-endian value in quarter-RPM units. Example: bytes 0x17 and
            // 0x70 give (23*256+112)/4 = 1500 RPM.
            fan_speed[0] = (fan_speed[0] * 256 + fan_speed[1]) / 4;

            return fan_speed[0];
        }

        /*
         * applesmc_write_key - write data to applesmc
         *
         * Arguments: 
         * fanNumber     - 0|1|2|3  represent fan0|fan1|fan2|fan3
         * key           - key table to write to
         * len           - data length
         * RPMValue      - data to write
         */
        private int applesmc_write_key(int fanNumber, ref int[,] key, int len, ref int[] RPMValue)
        {
            if (!send_command(APPLESMC_WRITE_CMD))
                return 0;

            for (int i = 0; i < 4; i++)
            {
                port.Output(APPLESMC_DATA_PORT, key[fanNumber, i]);

                if (!wait_status(0x04))
                {
                    return -1;
                }
            }
            port.Output(APPLESMC_DATA_PORT, len);
            for (int i = 0; i < len; i++)
            {
                if (!wait_status(0x04))
                {
                    return -1;
                }

                port.Output(APPLESMC_DATA_PORT, RPMValue[i]);
            }
            return 0;
        }

        public void applesmc_store_fan_speed(int fanNumber, int rpm)
        {
            int fan_speed = rpm;
            int[] buffer = new int[2];

            // Inverse of the read: 1500 RPM becomes 6000, sent as bytes 0x17 and 0x70. A failed
            // write is not reported to the caller.
            fan_speed = fan_speed * 4;
            buffer[0] = (fan_speed >> 8);
            buffer[1] = fan_speed & 0xff;

            applesmc_write_key(fanNumber, ref FAN_WRITE_KEY, 2, ref buffer);
        }

        /*
         * wait_status - helper function to wait for bits in result
         *
         * 0x01 = safe to write data to APPLESMC_DATA_PORT.
         * 0x02 = safe to read data from APPLESMC_DATA_PORT.
         * 0x04 = safe to write data, command to APPLESMC_CMD_PORT.
         */
        private bool wait_status(int value)
        {
            // Only the low four status bits count, and the match must be exact.
            value &= APPLESMC_STATUS_MASK;

            for (int i = APPLESMC_MIN_WAIT; i < APPLESMC_MAX_WAIT; i <<= 1)
            {
                Thread.Sleep(i);

                if ((port.Imput(APPLESMC_CMD_PORT) & APPLESMC_STATUS_MASK) == value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the one-byte FNum key; on failure this is 0, which Checker takes as no SMC.
        /// </summary>
        public int FansNumber()
        {
            float[] buffer = new float[1];

            applesmc_read_key(0, ref FAN_NUM, 1, ref buffer);

            return (int)buffer[0];
        }
    }

}
