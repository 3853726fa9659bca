<?xml version="1.0" encoding="UTF-8"?>
<tileset version="1.10" name="Pack03_Ground" tilewidth="128" tileheight="128" tilecount="64" columns="8">
 <image source="Pack03_Ground@2x.png" width="1024" height="1024"/>
</tileset>
