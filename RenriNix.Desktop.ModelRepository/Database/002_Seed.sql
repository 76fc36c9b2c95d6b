-- Data the program needs in a new database: the 81 provinces of Turkey in plate-code order
-- (so a city's Id is its plate code), each with one district (its central district; the
-- metropolitan provinces have no district named Merkez), and the values the canal form offers
-- for flow direction and duct protection, which no settings tab edits: AY (akış yönünde, what
-- the reports draw as downstream) or TY (ters yönde); Var or Yok. It also holds a few plain values
-- for the other five choice lists the form requires (diameter, duct type, imaging reason, control
-- type, weather), which Settings can extend. Code and value are the same.

INSERT INTO dbo.City (Name) VALUES (N'Adana');
INSERT INTO dbo.City (Name) VALUES (N'Adıyaman');
INSERT INTO dbo.City (Name) VALUES (N'Afyonkarahisar');
INSERT INTO dbo.City (Name) VALUES (N'Ağrı');
INSERT INTO dbo.City (Name) VALUES (N'Amasya');
INSERT INTO dbo.City (Name) VALUES (N'Ankara');
INSERT INTO dbo.City (Name) VALUES (N'Antalya');
INSERT INTO dbo.City (Name) VALUES (N'Artvin');
INSERT INTO dbo.City (Name) VALUES (N'Aydın');
INSERT INTO dbo.City (Name) VALUES (N'Balıkesir');
INSERT INTO dbo.City (Name) VALUES (N'Bilecik');
INSERT INTO dbo.City (Name) VALUES (N'Bingöl');
INSERT INTO dbo.City (Name) VALUES (N'Bitlis');
INSERT INTO dbo.City (Name) VALUES (N'Bolu');
INSERT INTO dbo.City (Name) VALUES (N'Burdur');
INSERT INTO dbo.City (Name) VALUES (N'Bursa');
INSERT INTO dbo.City (Name) VALUES (N'Çanakkale');
INSERT INTO dbo.City (Name) VALUES (N'Çankırı');
INSERT INTO dbo.City (Name) VALUES (N'Çorum');
INSERT INTO dbo.City (Name) VALUES (N'Denizli');
INSERT INTO dbo.City (Name) VALUES (N'Diyarbakır');
INSERT INTO dbo.City (Name) VALUES (N'Edirne');
INSERT INTO dbo.City (Name) VALUES (N'Elazığ');
INSERT INTO dbo.City (Name) VALUES (N'Erzincan');
INSERT INTO dbo.City (Name) VALUES (N'Erzurum');
INSERT INTO dbo.City (Name) VALUES (N'Eskişehir');
INSERT INTO dbo.City (Name) VALUES (N'Gaziantep');
INSERT INTO dbo.City (Name) VALUES (N'Giresun');
INSERT INTO dbo.City (Name) VALUES (N'Gümüşhane');
INSERT INTO dbo.City (Name) VALUES (N'Hakkari');
INSERT INTO dbo.City (Name) VALUES (N'Hatay');
INSERT INTO dbo.City (Name) VALUES (N'Isparta');
INSERT INTO dbo.City (Name) VALUES (N'Mersin');
INSERT INTO dbo.City (Name) VALUES (N'İstanbul');
INSERT INTO dbo.City (Name) VALUES (N'İzmir');
INSERT INTO dbo.City (Name) VALUES (N'Kars');
INSERT INTO dbo.City (Name) VALUES (N'Kastamonu');
INSERT INTO dbo.City (Name) VALUES (N'Kayseri');
INSERT INTO dbo.City (Name) VALUES (N'Kırklareli');
INSERT INTO dbo.City (Name) VALUES (N'Kırşehir');
INSERT INTO dbo.City (Name) VALUES (N'Kocaeli');
INSERT INTO dbo.City (Name) VALUES (N'Konya');
INSERT INTO dbo.City (Name) VALUES (N'Kütahya');
INSERT INTO dbo.City (Name) VALUES (N'Malatya');
INSERT INTO dbo.City (Name) VALUES (N'Manisa');
INSERT INTO dbo.City (Name) VALUES (N'Kahramanmaraş');
INSERT INTO dbo.City (Name) VALUES (N'Mardin');
INSERT INTO dbo.City (Name) VALUES (N'Muğla');
INSERT INTO dbo.City (Name) VALUES (N'Muş');
INSERT INTO dbo.City (Name) VALUES (N'Nevşehir');
INSERT INTO dbo.City (Name) VALUES (N'Niğde');
INSERT INTO dbo.City (Name) VALUES (N'Ordu');
INSERT INTO dbo.City (Name) VALUES (N'Rize');
INSERT INTO dbo.City (Name) VALUES (N'Sakarya');
INSERT INTO dbo.City (Name) VALUES (N'Samsun');
INSERT INTO dbo.City (Name) VALUES (N'Siirt');
INSERT INTO dbo.City (Name) VALUES (N'Sinop');
INSERT INTO dbo.City (Name) VALUES (N'Sivas');
INSERT INTO dbo.City (Name) VALUES (N'Tekirdağ');
INSERT INTO dbo.City (Name) VALUES (N'Tokat');
INSERT INTO dbo.City (Name) VALUES (N'Trabzon');
INSERT INTO dbo.City (Name) VALUES (N'Tunceli');
INSERT INTO dbo.City (Name) VALUES (N'Şanlıurfa');
INSERT INTO dbo.City (Name) VALUES (N'Uşak');
INSERT INTO dbo.City (Name) VALUES (N'Van');
INSERT INTO dbo.City (Name) VALUES (N'Yozgat');
INSERT INTO dbo.City (Name) VALUES (N'Zonguldak');
INSERT INTO dbo.City (Name) VALUES (N'Aksaray');
INSERT INTO dbo.City (Name) VALUES (N'Bayburt');
INSERT INTO dbo.City (Name) VALUES (N'Karaman');
INSERT INTO dbo.City (Name) VALUES (N'Kırıkkale');
INSERT INTO dbo.City (Name) VALUES (N'Batman');
INSERT INTO dbo.City (Name) VALUES (N'Şırnak');
INSERT INTO dbo.City (Name) VALUES (N'Bartın');
INSERT INTO dbo.City (Name) VALUES (N'Ardahan');
INSERT INTO dbo.City (Name) VALUES (N'Iğdır');
INSERT INTO dbo.City (Name) VALUES (N'Yalova');
INSERT INTO dbo.City (Name) VALUES (N'Karabük');
INSERT INTO dbo.City (Name) VALUES (N'Kilis');
INSERT INTO dbo.City (Name) VALUES (N'Osmaniye');
INSERT INTO dbo.City (Name) VALUES (N'Düzce');

INSERT INTO dbo.District (CityId, Name) VALUES
    (1, N'Seyhan'), (2, N'Merkez'), (3, N'Merkez'), (4, N'Merkez'), (5, N'Merkez'), (6, N'Çankaya'),
    (7, N'Muratpaşa'), (8, N'Merkez'), (9, N'Efeler'), (10, N'Karesi'), (11, N'Merkez'), (12, N'Merkez'),
    (13, N'Merkez'), (14, N'Merkez'), (15, N'Merkez'), (16, N'Osmangazi'), (17, N'Merkez'), (18, N'Merkez'),
    (19, N'Merkez'), (20, N'Pamukkale'), (21, N'Kayapınar'), (22, N'Merkez'), (23, N'Merkez'), (24, N'Merkez'),
    (25, N'Yakutiye'), (26, N'Odunpazarı'), (27, N'Şahinbey'), (28, N'Merkez'), (29, N'Merkez'), (30, N'Merkez'),
    (31, N'Antakya'), (32, N'Merkez'), (33, N'Akdeniz'), (34, N'Fatih'), (35, N'Konak'), (36, N'Merkez'),
    (37, N'Merkez'), (38, N'Melikgazi'), (39, N'Merkez'), (40, N'Merkez'), (41, N'İzmit'), (42, N'Selçuklu'),
    (43, N'Merkez'), (44, N'Battalgazi'), (45, N'Şehzadeler'), (46, N'Dulkadiroğlu'), (47, N'Artuklu'), (48, N'Menteşe'),
    (49, N'Merkez'), (50, N'Merkez'), (51, N'Merkez'), (52, N'Altınordu'), (53, N'Merkez'), (54, N'Adapazarı'),
    (55, N'İlkadım'), (56, N'Merkez'), (57, N'Merkez'), (58, N'Merkez'), (59, N'Süleymanpaşa'), (60, N'Merkez'),
    (61, N'Ortahisar'), (62, N'Merkez'), (63, N'Haliliye'), (64, N'Merkez'), (65, N'İpekyolu'), (66, N'Merkez'),
    (67, N'Merkez'), (68, N'Merkez'), (69, N'Merkez'), (70, N'Merkez'), (71, N'Merkez'), (72, N'Merkez'),
    (73, N'Merkez'), (74, N'Merkez'), (75, N'Merkez'), (76, N'Merkez'), (77, N'Merkez'), (78, N'Merkez'),
    (79, N'Merkez'), (80, N'Merkez'), (81, N'Merkez');

INSERT INTO dbo.PreDefinedValue (ValueType, Code, Value) VALUES
    (N'FlowDirection', N'AY', N'AY'), (N'FlowDirection', N'TY', N'TY'),
    (N'DuctProtection', N'Var', N'Var'), (N'DuctProtection', N'Yok', N'Yok'),
    (N'DuctDiameter', N'200', N'200'), (N'DuctDiameter', N'300', N'300'), (N'DuctDiameter', N'400', N'400'),
    (N'DuctType', N'Beton', N'Beton'), (N'DuctType', N'PVC', N'PVC'), (N'DuctType', N'Koruge', N'Koruge'),
    (N'ImagingReason', N'Periyodik kontrol', N'Periyodik kontrol'), (N'ImagingReason', N'Şikayet', N'Şikayet'),
    (N'ControlType', N'Robot', N'Robot'), (N'ControlType', N'Kamera', N'Kamera'),
    (N'Weather', N'Güneşli', N'Güneşli'), (N'Weather', N'Bulutlu', N'Bulutlu'), (N'Weather', N'Yağmurlu', N'Yağmurlu');
