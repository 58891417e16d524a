-- The small restaurant that the ordering-server stand-in serves: its tables carry the columns of
-- the terminal's own tables, so that an import fills them as they are.
create table SALE (ID_SA integer, NAZWA_SA text, KOLOR_SA integer, NR_SA integer);
insert into SALE values (1, 'Sala główna', 0, 1);
insert into SALE values (2, 'Ogródek', 0, 2);

create table STOLY (ID_ST integer, ID_SA integer, NR_ST integer, X_ST integer, Y_ST integer, KOLOR_ST integer, NAZWA_ST text);
insert into STOLY values (1, 1, 1, 0, 0, 0, '');
insert into STOLY values (2, 1, 2, 1, 0, 0, '');
insert into STOLY values (3, 1, 3, 2, 0, 0, 'Okno');
insert into STOLY values (4, 2, 10, 0, 0, 0, 'Taras');
insert into STOLY values (5, 2, 11, 1, 0, 0, '');

create table FORMY (ID_FO integer, NAZWA_FO text, TYP_FO integer, ID_WL integer, POS integer);
insert into FORMY values (1, 'Gotówka', 0, 0, 1);
insert into FORMY values (2, 'Przelew', 0, 0, 2);
insert into FORMY values (3, 'Karta', 0, 0, 3);
insert into FORMY values (49, 'Hotel', 0, 0, 4);
insert into FORMY values (99, 'Koszt firmy', 0, 0, 5);

create table GRUPY (ID_GR integer, NAZWA_GR text);
insert into GRUPY values (1, 'Napoje');
insert into GRUPY values (2, 'Dania');
insert into GRUPY values (3, 'Pizze i zestawy');
insert into GRUPY values (4, 'Dodatki');

-- Plain articles are A; ZN_WAGA 1 is weighed, ZN_CENA 1 has an open price. S is a set, G a pizza.
create table TOWARY (ID_TW integer, TYP_TW text, NAZWA_TW text, KOD_TW text, KOD_VAT text, VAT_P numeric, ID_GR integer, ZN_WAGA integer, ZN_CENA integer, PRIORYTET integer, CENA_SP_B_1 numeric, CENA_SP_B_2 numeric, CENA_SP_B_3 numeric, CENA_SP_B_4 numeric, CENA_SP_B_5 numeric, ID_GRZA integer, ID_DR integer, PLU integer);
insert into TOWARY values (1, 'A', 'Kawa czarna', 'KAWA', 'A', 23, 1, 0, 0, 0, 8.5, 6.5, 6, 6, 6, 0, 1, 1);
insert into TOWARY values (2, 'A', 'Herbata', 'HERBATA', 'A', 23, 1, 0, 0, 0, 6, 5, 5, 5, 5, 0, 1, 2);
insert into TOWARY values (3, 'A', 'Kotlet schabowy', 'SCHABOWY', 'B', 8, 2, 0, 0, 1, 32, 30, 30, 30, 30, 0, 2, 3);
insert into TOWARY values (4, 'A', 'Pstrąg z grilla (kg)', 'PSTRAG', 'B', 8, 2, 1, 0, 1, 90, 90, 90, 90, 90, 0, 2, 4);
insert into TOWARY values (5, 'A', 'Danie dnia', 'DANIE DNIA', 'B', 8, 2, 0, 1, 1, 0, 0, 0, 0, 0, 0, 2, 5);
insert into TOWARY values (10, 'S', 'Zestaw obiadowy', 'ZESTAW', 'B', 8, 3, 0, 0, 1, 0, 0, 0, 0, 0, 0, 2, 10);
insert into TOWARY values (11, 'A', 'Zupa pomidorowa', 'POMIDOROWA', 'B', 8, 2, 0, 0, 1, 9, 9, 9, 9, 9, 0, 2, 11);
insert into TOWARY values (12, 'A', 'Rosół', 'ROSOL', 'B', 8, 2, 0, 0, 1, 10, 10, 10, 10, 10, 0, 2, 12);
insert into TOWARY values (13, 'A', 'Pierogi ruskie', 'PIEROGI', 'B', 8, 2, 0, 0, 1, 21, 21, 21, 21, 21, 0, 2, 13);
insert into TOWARY values (14, 'A', 'Gulasz', 'GULASZ', 'B', 8, 2, 0, 0, 1, 24, 24, 24, 24, 24, 0, 2, 14);
insert into TOWARY values (20, 'G', 'Pizza Margherita', 'MARGHERITA', 'B', 8, 3, 0, 0, 1, 25, 22, 22, 22, 22, 1, 3, 20);
insert into TOWARY values (30, 'A', 'Ser', 'SER', 'B', 8, 4, 0, 0, 0, 3, 3, 3, 3, 3, 1, 3, 30);
insert into TOWARY values (31, 'A', 'Sos pomidorowy', 'SOS', 'B', 8, 4, 0, 0, 0, 2, 2, 2, 2, 2, 1, 3, 31);
insert into TOWARY values (32, 'A', 'Ciasto', 'CIASTO', 'B', 8, 4, 0, 0, 0, 0, 0, 0, 0, 0, 0, 3, 32);
insert into TOWARY values (33, 'A', 'Pieczarki', 'PIECZARKI', 'B', 8, 4, 0, 0, 0, 3, 3, 3, 3, 3, 1, 3, 33);
insert into TOWARY values (34, 'A', 'Szynka', 'SZYNKA', 'B', 8, 4, 0, 0, 0, 4, 4, 4, 4, 4, 1, 3, 34);

create table KOMENTARZE (ID_KO integer, KOMENTARZ text);
insert into KOMENTARZE values (1, 'Bez cebuli');
insert into KOMENTARZE values (2, 'Na wynos');
insert into KOMENTARZE values (3, 'Podać "na ostro"');

-- The set: a soup at level 1, a main course at level 2.
create table POZZEST (ID_TW integer, POZIOM integer, POMIN integer, KONIEC integer);
insert into POZZEST values (10, 1, 0, 0);
insert into POZZEST values (10, 2, 0, 1);

-- The set's options, and the pizza's two steps: the pizza names recipe 21, whose rows are the
-- ingredients (level 1 shown and replaceable, level 0 the dough).
create table RECEPTURY (ID_ASORT integer, ID_SKLAD integer, NR_POZ integer, ILOSC numeric, POZIOM integer);
insert into RECEPTURY values (10, 11, 1, 1, 1);
insert into RECEPTURY values (10, 12, 2, 1, 1);
insert into RECEPTURY values (10, 13, 1, 1, 2);
insert into RECEPTURY values (10, 14, 2, 1, 2);
insert into RECEPTURY values (20, 21, 1, 1, 0);
insert into RECEPTURY values (21, 32, 1, 1, 0);
insert into RECEPTURY values (21, 30, 2, 1, 1);
insert into RECEPTURY values (21, 31, 3, 1, 1);

create table GRUPY_ZAMIANA (ID_GRZA integer, TYP_GRZA text, SPOS_DOPL integer, WART_DOPL numeric);
insert into GRUPY_ZAMIANA values (1, 'P', 1, 1.5);

create table ZAMIENNIKI (ID_GRZA integer, ID_TW integer);
insert into ZAMIENNIKI values (1, 30);
insert into ZAMIENNIKI values (1, 31);
insert into ZAMIENNIKI values (1, 33);
insert into ZAMIENNIKI values (1, 34);

-- Screen 1 is the start; FUN 1 adds article PAR_1, FUN 2 opens screen PAR_1.
create table EKRANY (NR_EK integer, X_KL integer, Y_KL integer, NAZWA_KL text, FUN integer, PAR_1 integer, PAR_2 integer);
insert into EKRANY values (1, 0, 0, 'Kawa', 1, 1, 0);
insert into EKRANY values (1, 1, 0, 'Herbata', 1, 2, 0);
insert into EKRANY values (1, 0, 1, 'Margherita', 1, 20, 0);
insert into EKRANY values (1, 1, 1, 'Zestaw', 1, 10, 0);
insert into EKRANY values (1, 2, 0, 'Dania', 2, 2, 0);
insert into EKRANY values (2, 0, 0, 'Schabowy', 1, 3, 0);
insert into EKRANY values (2, 1, 0, 'Pstrąg', 1, 4, 0);
insert into EKRANY values (2, 0, 1, 'Danie dnia', 1, 5, 0);

create table HAPPY_HOURS (DT integer, GODZ integer, POZIOM integer);
insert into HAPPY_HOURS values (1, 15, 2);
insert into HAPPY_HOURS values (2, 15, 2);
insert into HAPPY_HOURS values (3, 15, 2);
insert into HAPPY_HOURS values (4, 15, 2);
insert into HAPPY_HOURS values (5, 15, 2);

create table UZYTKOWNICY (ID_UZ integer, KOD_UZ text, NAME text, PASS_POCKET text, STATUS text);
insert into UZYTKOWNICY values (1, 'ANO', 'Anna Nowak', '1111', 'Kierownik');
insert into UZYTKOWNICY values (2, 'JKO', 'Jan Kowalski', '2222', 'Kelner');

-- Anna has every permission the terminal checks; Jan has none.
create table BLOKADA (ID_UZ integer, OPER text, UPR integer);
insert into BLOKADA values (1, 'POS_0016', 1);
insert into BLOKADA values (1, 'POS_0017', 1);
insert into BLOKADA values (1, 'POS_0018', 1);
insert into BLOKADA values (1, 'POS_0019', 1);
insert into BLOKADA values (1, 'POS_0028', 1);
insert into BLOKADA values (1, 'POS_0030', 1);
insert into BLOKADA values (1, 'POS_0031', 1);
insert into BLOKADA values (1, 'POS_0032', 1);
insert into BLOKADA values (1, 'POS_0036', 1);

create table BLOKADA_FORMY (ID_UZ integer, ID_FO integer, UPR integer);
insert into BLOKADA_FORMY values (1, 1, 1);
insert into BLOKADA_FORMY values (1, 2, 1);
insert into BLOKADA_FORMY values (1, 3, 1);
insert into BLOKADA_FORMY values (1, 49, 1);
insert into BLOKADA_FORMY values (1, 99, 1);

create table SYSTEM (ZMIANA_POZIOMU_CEN integer);
insert into SYSTEM values (0);

create table TEMP (POZIOM_CEN integer);
insert into TEMP values (1);
