/*
 * Describes a positioned, resizable element with a read-only float Value, integer SN and
 * single-character Type.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;

namespace Briberen
{
    public interface ISource
    {
        int Left { get; set; }
        int Top { get; set; }

        int Width { get; set; }
        int Height { get; set; }

        float Value { get; }
        int SN { get; }

        char Type { get; }
    }
    
}    
