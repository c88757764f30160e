{version}2
{bitmap}0
{filename}T:/sprites/player.png
{bitmap}1
{filename}T:/sprites/player_air.png
{bitmap}2
{filename}T:/sprites/player_special.png
{macroSprite}0
{Name}stay
{subSprite}0 0 16 32 -8 -32 0 0
{/macroSprite}
{macroSprite}1
{Name}walk1
{subSprite}0 0 16 32 -8 -32 0 0
{/macroSprite}
{macroSprite}2
{Name}walk2
{subSprite}0 0 16 31 -8 -31 0 0
{/macroSprite}
{macroSprite}3
{Name}jump
{subSprite}0 0 16 32 -8 -32 0 1
{/macroSprite}
{macroSprite}4
{Name}fall
{subSprite}0 0 16 32 -8 -32 0 1
{/macroSprite}
{macroSprite}5
{Name}borde1
{subSprite}0 0 16 32 -8 -32 0 2
{/macroSprite}
{macroSprite}6
{Name}borde2
{subSprite}0 0 16 30 -8 -30 0 2
{/macroSprite}
{macroSprite}7
{Name}endLevel1
{subSprite}0 0 16 32 -8 -32 0 2
{/macroSprite}
{macroSprite}8
{Name}endLevel2
{subSprite}0 0 12 24 -6 -24 0 2
{/macroSprite}
{macroSprite}9
{Name}endLevel3
{subSprite}0 0 8 16 -4 -16 0 2
{/macroSprite}
{macroSprite}10
{Name}fly
{subSprite}0 0 16 28 -8 -28 0 1
{/macroSprite}
{macroSprite}11
{Name}transport
{subSprite}0 0 12 12 -6 -12 0 2
{/macroSprite}
{macroSprite}12
{Name}kick1
{subSprite}0 0 16 32 -8 -32 0 2
{/macroSprite}
{macroSprite}13
{Name}kick2
{subSprite}0 0 16 32 -8 -32 0 2
{subSprite}0 0 6 6 8 -10 0 2
{/macroSprite}
{/macroSpriteList}
{seq}0
{name}Stay
{frame}0 1000 0
{/seq}
{seq}1
{name}Walk
{frame}1 130 256
{frame}2 130 0
{frame}1 130 512
{frame}2 130 0
{/seq}
{seq}2
{name}jump
{frame}3 1000 0
{/seq}
{seq}3
{name}Fall
{frame}4 1000 0
{/seq}
{seq}4
{name}borde
{frame}5 200 0
{frame}6 200 0
{/seq}
{seq}5
{name}endLevel
{frame}7 200 0
{frame}8 200 0
{frame}9 200 0
{/seq}
{seq}6
{name}Fly
{frame}10 1000 0
{/seq}
{seq}7
{name}Transport
{frame}11 1000 0
{/seq}
{seq}8
{name}Kick
{frame}12 66 0
{frame}13 132 0
{frame}12 66 0
{/seq}
