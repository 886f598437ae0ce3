using System;
using Xunit;

namespace RalraLor.Tests
{
    /// <summary>
    /// Lookups in the built-in device list (resource Devices), which the program uses when no
    /// firmware/firmware.xml stands beside it.
    /// </summary>
    public class DeviceListTests
    {
        [Fact]
        public void Lookups_ByTypeAndByName()
        {
            Assert.Equal("Płyta główna", DeviceXML.GetName(DevType.mainboard));
            Assert.Equal("Nieznane urządzenie", DeviceXML.GetName(DevType.unknown));
            Assert.Equal(DevType.ralraLor, DeviceXML.GetTypeByName("RALRALOR"));
            Assert.Equal(DevType.tukanRelay, DeviceXML.GetTypeByName("Tukan przekaźnik"));
            Assert.Equal(DevType.unknown, DeviceXML.GetTypeByName("brak takiego"));
            Assert.Equal("atmega644", DeviceXML.GetMcu(DevType.lcd));
            Assert.Empty(DeviceXML.GetFirmwareFiles());
        }

        [Fact]
        public void SettingsSize_OnlyForTypesWithASettingsArea()
        {
            Assert.Equal(1024, DeviceXML.GetDataSettingsSize(DevType.mainboard));
            Assert.Equal(0, DeviceXML.GetDataSettingsSize(DevType.lcd));
            Assert.Equal(0, DeviceXML.GetDataSettingsSize(DevType.unknown));
        }

        [Fact]
        public void PageTimes_ComeFromTheDevicesMcu()
        {
            Assert.Equal(256, DeviceXML.GetPageSize(DevType.mainboard, "DeviceCodePage"));
            Assert.Equal(4500, DeviceXML.GetPageWriteTime(DevType.mainboard, "DeviceCodePage"));
            Assert.Equal(2, DeviceXML.GetByteWriteTime(DevType.mainboard, "DeviceCodePage"));
            Assert.Equal(4500, DeviceXML.GetCodePageEraseTime(DevType.mainboard));
            Assert.Equal(64, DeviceXML.GetPageSize(DevType.tukanRelay, "DeviceCodePage"));
            Assert.Equal(8, DeviceXML.GetPageSize(DevType.mainboard, "DeviceDataPage"));
        }

        [Fact]
        public void MemoryInfo_ForATypeWithoutAnMcuEntry_IsNotFound()
        {
            Exception e = Assert.Throws<Exception>(() => new CodeMemoryInfo(DevType.unknown, 0, 0x100, "CODE"));
            Assert.Equal("Nie znaleziono", e.Message);
            Assert.Throws<Exception>(() => new DataMemoryInfo(DevType.unknown, 0, 0x100, "DATA"));
        }
    }
}
