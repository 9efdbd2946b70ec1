namespace KeyMagic.UserControls {
}
