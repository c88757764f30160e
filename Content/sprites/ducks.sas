{version}2
{bitmap}0
{filename}T:/sprites/ducks.png
{bitmap}1
{filename}T:/sprites/ducks_air.png
{bitmap}2
{filename}T:/sprites/ducks_exit.png
{macroSprite}0
{Name}stay
{subSprite}0 0 16 16 -8 -16 0 0
{/macroSprite}
{macroSprite}1
{Name}walk1
{subSprite}0 0 16 16 -8 -16 0 0
{/macroSprite}
{macroSprite}2
{Name}walk2
{subSprite}0 0 16 15 -8 -15 0 0
{/macroSprite}
{macroSprite}3
{Name}jump
{subSprite}0 0 16 16 -8 -16 0 1
{/macroSprite}
{macroSprite}4
{Name}fall
{subSprite}0 0 16 16 -8 -16 0 1
{/macroSprite}
{macroSprite}5
{Name}borde
{subSprite}0 0 16 16 -8 -16 0 2
{/macroSprite}
{macroSprite}6
{Name}fly
{subSprite}0 0 16 14 -8 -14 0 1
{/macroSprite}
{macroSprite}7
{Name}transport
{subSprite}0 0 12 12 -6 -12 0 1
{/macroSprite}
{macroSprite}8
{Name}small12
{subSprite}0 0 12 12 -6 -12 0 2
{/macroSprite}
{macroSprite}9
{Name}small8
{subSprite}0 0 8 8 -4 -8 0 2
{/macroSprite}
{macroSprite}10
{Name}small4
{subSprite}0 0 4 4 -2 -4 0 2
{/macroSprite}
{macroSprite}11
{Name}full
{subSprite}0 0 16 16 -8 -16 0 2
{/macroSprite}
{/macroSpriteList}
{seq}0
{name}Stay
{frame}0 1000 0
{/seq}
{seq}1
{name}Walk
{frame}1 150 0
{frame}2 150 0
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
{frame}5 1000 0
{/seq}
{seq}5
{name}endLevel
{frame}11 130 0
{frame}8 130 0
{frame}9 130 0
{/seq}
{seq}6
{name}Fly
{frame}6 1000 0
{/seq}
{seq}7
{name}Transport
{frame}7 1000 0
{/seq}
{seq}8
{name}Kick
{frame}11 132 0
{frame}8 132 0
{frame}9 132 0
{/seq}
{seq}9
{name}duckAppear
{frame}10 132 0
{frame}9 132 0
{frame}8 132 0
{/seq}
