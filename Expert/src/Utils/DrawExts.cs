using System.IO;
using ExpertModels;
using SkiaSharp;

namespace Expert.Utils;

public static class DrawExts
{
    /// <summary>
    /// Рисует штамп с информацией об электронной подписи на изображении
    /// </summary>
    /// <param name="certificate"></param>
    /// <returns></returns>
    public static byte[] DrawStamp(CertificateModel certificate)
    {
        // Создаем поверхность для рисования с заданным размером
        using var surface = SKSurface.Create(new SKImageInfo(2432, 1088));

        // Получаем канвас для рисования
        using var canvas = surface.Canvas;

        // Очищаем канвас, заливая его белым цветом
        canvas.Clear(SKColors.White);

        // Рисуем границы прямоугольника (закругленные углы) черным цветом
        canvas.DrawRoundRect(
            new SKRoundRect(
                new SKRect(left: 15, top: 15, right: 2432 - 15, bottom: 1088 - 8),
                150
            ),
            new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                Color = SKColors.Black,
                StrokeWidth = 35
            }
        );

        // Настраиваем параметры для текста (черный и белый цвет)
        using var textPaint = new SKPaint
        {
            IsAntialias = true,
            Style = SKPaintStyle.Fill,
            Color = SKColors.Black,
        };
        // Second paint is white, the canvas background colour, so any text drawn with it stays
        // invisible on the stamp.
        using var textPaint2 = new SKPaint
        {
            IsAntialias = true,
            Style = SKPaintStyle.Fill,
            Color = SKColors.White,
        };

        // Задаем параметры для текста - шрифты Arial 110px и 75px
        using var font3 = new SKFont(
            SKTypeface.FromFamilyName("Arial"),
            110,
            scaleX: 1,
            skewX: 0
        );
        // Smaller 75px font for the three label rows and the certificate details, against 110px
        // for the title.
        using var font4 = new SKFont(
            SKTypeface.FromFamilyName("Arial"),
            75,
            scaleX: 1,
            skewX: 0
        );

        // Рисуем заголовок штампа
        canvas.DrawText(
            "ДОКУМЕНТ ПОДПИСАН",
            x: 580,
            y: 220,
            SKTextAlign.Left,
            font3,
            textPaint
        );
        // Second title line starts further left (420 against 580) because it is longer, which
        // keeps both lines roughly centred.
        canvas.DrawText(
            "ЭЛЕКТРОННОЙ ПОДПИСЬЮ",
            x: 420,
            y: 360,
            SKTextAlign.Left,
            font3,
            textPaint
        );

        // Рисуем текст, идентифицирующий сертификат
        var x = 100;
        // Labels share x = 100 and sit 80px apart (760, 840, 920); each value below uses the same
        // y as its label.
        canvas.DrawText("Сертификат:", x: x, y: 760, SKTextAlign.Left, font4, textPaint);
        canvas.DrawText("Владелец:", x: x, y: 840, SKTextAlign.Left, font4, textPaint);
        canvas.DrawText("Действителен:", x: x, y: 920, SKTextAlign.Left, font4, textPaint);


        // Рисуем детали сертификата
        canvas.DrawText(certificate.SerialNumber, x: 570, y: 760, SKTextAlign.Left, font4, textPaint);
        // Value x positions differ per row so each starts just past its own label; a longer label
        // needs a new x here.
        canvas.DrawText(certificate.Name, x: 490, y: 840, SKTextAlign.Left, font4, textPaint);
        // Dates are printed as dd.MM.yyyy, for example "с 01.02.2024 до 01.02.2025".
        canvas.DrawText(
            $"с {certificate.ValidFromDate:dd.MM.yyyy} до {certificate.ValidToDate:dd.MM.yyyy}",
            x: 630, y: 920, SKTextAlign.Left, font4, textPaint);

        // Создаем снимок и получаем изображение в формате PNG
        using var image = surface.Snapshot();
        // PNG is lossless, so the quality argument has no effect on the result.
        using var data = image.Encode(SKEncodedImageFormat.Png, quality: 100);

        using var stream = new MemoryStream();
        data.SaveTo(stream);
        return stream.ToArray();
    }
}
