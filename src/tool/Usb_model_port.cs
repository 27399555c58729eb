/*
 * Holds one found COM port name and the model label it was given.
 */
using System;

namespace Usb_can.tool
{
    public class Usb_model_port
    {
        public String portName;
        public String devName;
    }
}
