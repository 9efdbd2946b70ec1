namespace KeyMagic.Sources.DataBase.Misc.Address {
}
