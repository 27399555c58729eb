/*
 * One scan slot: the matched vendor id and up to 64 found ports.
 */
using System;

namespace Usb_can.tool
{
    public class Usb_Mode
    {
        public String vid ;
        public String pid;

        public Usb_model_port[] usb_models = new Usb_model_port[64];
    }
}
