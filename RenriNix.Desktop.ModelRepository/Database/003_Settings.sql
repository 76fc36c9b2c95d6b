-- Default settings of a new database: one row per property of each settings class, named
-- "<class>.<property>" as SettingService stores them, the value as text its converter reads back
-- (numbers invariant, booleans True/False, colours as WPF ColorConverter text, the OSD item list
-- as OsdItemListTypeConverter writes it). The slope is read as degrees until calibrated (zero 0,
-- 90 degrees at 90); the encoder counts 1000 pulses a metre until calibrated; the video frame
-- size is "width|height".

INSERT INTO dbo.Setting (Name, Value) VALUES (N'CommonSettings.DefaultProjectFolder', N'C:\RenriNix\Projeler');
INSERT INTO dbo.Setting (Name, Value) VALUES (N'CommonSettings.MotorSpeed', N'50');
INSERT INTO dbo.Setting (Name, Value) VALUES (N'CommonSettings.SlopeZero', N'0');
INSERT INTO dbo.Setting (Name, Value) VALUES (N'CommonSettings.SlopeOffset', N'90');
INSERT INTO dbo.Setting (Name, Value) VALUES (N'CommonSettings.PositionZero', N'0');
INSERT INTO dbo.Setting (Name, Value) VALUES (N'CommonSettings.EncoderPulseInMeter', N'1000');
INSERT INTO dbo.Setting (Name, Value) VALUES (N'CommonSettings.SlopeAutoStart', N'True');

INSERT INTO dbo.Setting (Name, Value) VALUES (N'OsdSettings.FontSize', N'20');
INSERT INTO dbo.Setting (Name, Value) VALUES (N'OsdSettings.FontFamily', N'Arial');
INSERT INTO dbo.Setting (Name, Value) VALUES (N'OsdSettings.StrokeColor', N'#FF000000');
INSERT INTO dbo.Setting (Name, Value) VALUES (N'OsdSettings.FillColor', N'#FFFFFFFF');
INSERT INTO dbo.Setting (Name, Value) VALUES (N'OsdSettings.OsdItems', N'<?xml version="1.0" encoding="utf-16"?>
<ArrayOfOsdItem xmlns:xsd="http://www.w3.org/2001/XMLSchema" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
  <OsdItem>
    <Key>Date</Key>
    <LeftPosition>960</LeftPosition>
    <TopPosition>20</TopPosition>
    <IsFixed>false</IsFixed>
    <PreviewText>01.01.2020</PreviewText>
    <DisplayName>Tarih</DisplayName>
    <IsEnabled>true</IsEnabled>
  </OsdItem>
  <OsdItem>
    <Key>Time</Key>
    <LeftPosition>960</LeftPosition>
    <TopPosition>50</TopPosition>
    <IsFixed>false</IsFixed>
    <PreviewText>12:00:00</PreviewText>
    <DisplayName>Saat</DisplayName>
    <IsEnabled>true</IsEnabled>
  </OsdItem>
  <OsdItem>
    <Key>Position</Key>
    <LeftPosition>960</LeftPosition>
    <TopPosition>80</TopPosition>
    <IsFixed>false</IsFixed>
    <PreviewText>0.00 m</PreviewText>
    <DisplayName>Mesafe</DisplayName>
    <IsEnabled>true</IsEnabled>
  </OsdItem>
  <OsdItem>
    <Key>Slope</Key>
    <LeftPosition>960</LeftPosition>
    <TopPosition>110</TopPosition>
    <IsFixed>false</IsFixed>
    <PreviewText>0.0°</PreviewText>
    <DisplayName>Eğim</DisplayName>
    <IsEnabled>true</IsEnabled>
  </OsdItem>
  <OsdItem>
    <Key>ProjectName</Key>
    <LeftPosition>20</LeftPosition>
    <TopPosition>20</TopPosition>
    <IsFixed>false</IsFixed>
    <PreviewText>PROJE ADI</PreviewText>
    <DisplayName>Proje Adı</DisplayName>
    <IsEnabled>true</IsEnabled>
  </OsdItem>
  <OsdItem>
    <Key>City</Key>
    <LeftPosition>20</LeftPosition>
    <TopPosition>50</TopPosition>
    <IsFixed>false</IsFixed>
    <PreviewText>ŞEHİR</PreviewText>
    <DisplayName>Şehir</DisplayName>
    <IsEnabled>false</IsEnabled>
  </OsdItem>
  <OsdItem>
    <Key>District</Key>
    <LeftPosition>20</LeftPosition>
    <TopPosition>80</TopPosition>
    <IsFixed>false</IsFixed>
    <PreviewText>İLÇE</PreviewText>
    <DisplayName>İlçe</DisplayName>
    <IsEnabled>false</IsEnabled>
  </OsdItem>
  <OsdItem>
    <Key>Neighbourhood</Key>
    <LeftPosition>20</LeftPosition>
    <TopPosition>110</TopPosition>
    <IsFixed>false</IsFixed>
    <PreviewText>MAHALLE</PreviewText>
    <DisplayName>Mahalle</DisplayName>
    <IsEnabled>false</IsEnabled>
  </OsdItem>
  <OsdItem>
    <Key>Street</Key>
    <LeftPosition>20</LeftPosition>
    <TopPosition>50</TopPosition>
    <IsFixed>false</IsFixed>
    <PreviewText>SOKAK</PreviewText>
    <DisplayName>Sokak</DisplayName>
    <IsEnabled>true</IsEnabled>
  </OsdItem>
  <OsdItem>
    <Key>EntryFlue</Key>
    <LeftPosition>20</LeftPosition>
    <TopPosition>80</TopPosition>
    <IsFixed>false</IsFixed>
    <PreviewText>B1</PreviewText>
    <DisplayName>Giriş Baca</DisplayName>
    <IsEnabled>true</IsEnabled>
  </OsdItem>
  <OsdItem>
    <Key>ExitFlue</Key>
    <LeftPosition>20</LeftPosition>
    <TopPosition>110</TopPosition>
    <IsFixed>false</IsFixed>
    <PreviewText>B2</PreviewText>
    <DisplayName>Çıkış Baca</DisplayName>
    <IsEnabled>true</IsEnabled>
  </OsdItem>
  <OsdItem>
    <Key>FlowDirection</Key>
    <LeftPosition>20</LeftPosition>
    <TopPosition>140</TopPosition>
    <IsFixed>false</IsFixed>
    <PreviewText>AY</PreviewText>
    <DisplayName>Akış Yönü</DisplayName>
    <IsEnabled>false</IsEnabled>
  </OsdItem>
  <OsdItem>
    <Key>DuctDiameter</Key>
    <LeftPosition>20</LeftPosition>
    <TopPosition>170</TopPosition>
    <IsFixed>false</IsFixed>
    <PreviewText>300</PreviewText>
    <DisplayName>Kanal Çapı</DisplayName>
    <IsEnabled>false</IsEnabled>
  </OsdItem>
  <OsdItem>
    <Key>DuctType</Key>
    <LeftPosition>20</LeftPosition>
    <TopPosition>200</TopPosition>
    <IsFixed>false</IsFixed>
    <PreviewText>PVC</PreviewText>
    <DisplayName>Kanal Tipi</DisplayName>
    <IsEnabled>false</IsEnabled>
  </OsdItem>
</ArrayOfOsdItem>');

INSERT INTO dbo.Setting (Name, Value) VALUES (N'VideoPlayerSettings.VideoDevice', N'USB Video Device');
INSERT INTO dbo.Setting (Name, Value) VALUES (N'VideoPlayerSettings.Resulotion', N'1280|720');
INSERT INTO dbo.Setting (Name, Value) VALUES (N'VideoPlayerSettings.Bitrate', N'4000');

INSERT INTO dbo.Setting (Name, Value) VALUES (N'ConnectionSettings.Port', N'COM1');
INSERT INTO dbo.Setting (Name, Value) VALUES (N'ConnectionSettings.BaudRate', N'9600');
